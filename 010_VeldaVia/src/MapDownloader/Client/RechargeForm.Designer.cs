namespace VeldaVia.MapDownloader.Client
{
    partial class RechargeForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RechargeForm));
            this.rbtnCoin1 = new System.Windows.Forms.RadioButton();
            this.rbtnCoin2 = new System.Windows.Forms.RadioButton();
            this.rbtnCoin3 = new System.Windows.Forms.RadioButton();
            this.lblPayPrice = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblDiscountLeft = new System.Windows.Forms.Label();
            this.expire_in = new System.Windows.Forms.Label();
            this.lblDiscountRight = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.btnComplete = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.lblDiscount = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.linkMessage = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.picQR = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.rbtnCoin4 = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.picQR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // rbtnCoin1
            // 
            this.rbtnCoin1.AutoSize = true;
            this.rbtnCoin1.Location = new System.Drawing.Point(37, 36);
            this.rbtnCoin1.Name = "rbtnCoin1";
            this.rbtnCoin1.Size = new System.Drawing.Size(27, 26);
            this.rbtnCoin1.TabIndex = 0;
            this.rbtnCoin1.TabStop = true;
            this.rbtnCoin1.UseVisualStyleBackColor = true;
            this.rbtnCoin1.Click += new System.EventHandler(this.rbtnCoin1_Click);
            // 
            // rbtnCoin2
            // 
            this.rbtnCoin2.AutoSize = true;
            this.rbtnCoin2.Location = new System.Drawing.Point(240, 36);
            this.rbtnCoin2.Name = "rbtnCoin2";
            this.rbtnCoin2.Size = new System.Drawing.Size(27, 26);
            this.rbtnCoin2.TabIndex = 0;
            this.rbtnCoin2.TabStop = true;
            this.rbtnCoin2.UseVisualStyleBackColor = true;
            this.rbtnCoin2.Click += new System.EventHandler(this.rbtnCoin2_Click);
            // 
            // rbtnCoin3
            // 
            this.rbtnCoin3.AutoSize = true;
            this.rbtnCoin3.Location = new System.Drawing.Point(544, 36);
            this.rbtnCoin3.Name = "rbtnCoin3";
            this.rbtnCoin3.Size = new System.Drawing.Size(27, 26);
            this.rbtnCoin3.TabIndex = 0;
            this.rbtnCoin3.TabStop = true;
            this.rbtnCoin3.UseVisualStyleBackColor = true;
            this.rbtnCoin3.Click += new System.EventHandler(this.rbtnCoin3_Click);
            // 
            // lblPayPrice
            // 
            this.lblPayPrice.AutoSize = true;
            this.lblPayPrice.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblPayPrice.ForeColor = System.Drawing.Color.Red;
            this.lblPayPrice.Location = new System.Drawing.Point(311, 423);
            this.lblPayPrice.Name = "lblPayPrice";
            this.lblPayPrice.Size = new System.Drawing.Size(102, 27);
            this.lblPayPrice.TabIndex = 3;
            this.lblPayPrice.Text = "0.00";
            this.lblPayPrice.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(411, 423);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 27);
            this.label2.TabIndex = 3;
            this.label2.Text = "元";
            // 
            // lblDiscountLeft
            // 
            this.lblDiscountLeft.AutoSize = true;
            this.lblDiscountLeft.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblDiscountLeft.Location = new System.Drawing.Point(446, 423);
            this.lblDiscountLeft.Name = "lblDiscountLeft";
            this.lblDiscountLeft.Size = new System.Drawing.Size(27, 27);
            this.lblDiscountLeft.TabIndex = 3;
            this.lblDiscountLeft.Text = "打";
            this.lblDiscountLeft.Visible = false;
            // 
            // expire_in
            // 
            this.expire_in.AutoSize = true;
            this.expire_in.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.expire_in.ForeColor = System.Drawing.Color.Red;
            this.expire_in.Location = new System.Drawing.Point(460, 116);
            this.expire_in.Name = "expire_in";
            this.expire_in.Size = new System.Drawing.Size(0, 27);
            this.expire_in.TabIndex = 3;
            // 
            // lblDiscountRight
            // 
            this.lblDiscountRight.AutoSize = true;
            this.lblDiscountRight.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblDiscountRight.Location = new System.Drawing.Point(526, 423);
            this.lblDiscountRight.Name = "lblDiscountRight";
            this.lblDiscountRight.Size = new System.Drawing.Size(55, 27);
            this.lblDiscountRight.TabIndex = 3;
            this.lblDiscountRight.Text = "折";
            this.lblDiscountRight.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label6.Location = new System.Drawing.Point(6, 486);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(874, 24);
            this.label6.TabIndex = 4;
            this.label6.Text = "请使用微信扫描二维码支付，支付完成后点击下方按钮完成充值";
            // 
            // btnComplete
            // 
            this.btnComplete.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnComplete.ForeColor = System.Drawing.Color.Red;
            this.btnComplete.Location = new System.Drawing.Point(325, 532);
            this.btnComplete.Name = "btnComplete";
            this.btnComplete.Size = new System.Drawing.Size(175, 59);
            this.btnComplete.TabIndex = 5;
            this.btnComplete.Text = "支付完成";
            this.btnComplete.UseVisualStyleBackColor = true;
            this.btnComplete.Click += new System.EventHandler(this.btnComplete_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label7.Location = new System.Drawing.Point(6, 620);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(706, 24);
            this.label7.TabIndex = 4;
            this.label7.Text = "如支付后未能成功开通，请联系客服";
            // 
            // lblDiscount
            // 
            this.lblDiscount.AutoSize = true;
            this.lblDiscount.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblDiscount.ForeColor = System.Drawing.Color.Red;
            this.lblDiscount.Location = new System.Drawing.Point(474, 423);
            this.lblDiscount.Name = "lblDiscount";
            this.lblDiscount.Size = new System.Drawing.Size(0, 27);
            this.lblDiscount.TabIndex = 3;
            this.lblDiscount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(288, 120);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(178, 24);
            this.label1.TabIndex = 4;
            this.label1.Text = "二维码过期时间:";
            // 
            // linkMessage
            // 
            this.linkMessage.AutoSize = true;
            this.linkMessage.Location = new System.Drawing.Point(38, 7);
            this.linkMessage.Name = "linkMessage";
            this.linkMessage.Size = new System.Drawing.Size(0, 24);
            this.linkMessage.TabIndex = 6;
            this.linkMessage.Visible = false;
            this.linkMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMessage_LinkClicked);
            // 
            // label3
            // 
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label3.Location = new System.Drawing.Point(6, 468);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(857, 2);
            this.label3.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Location = new System.Drawing.Point(9, 607);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(857, 2);
            this.label4.TabIndex = 8;
            // 
            // picQR
            // 
            this.picQR.Location = new System.Drawing.Point(330, 226);
            this.picQR.Name = "picQR";
            this.picQR.Size = new System.Drawing.Size(176, 170);
            this.picQR.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picQR.TabIndex = 2;
            this.picQR.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::VeldaVia.MapDownloader.Client.Properties.Resources.wechat;
            this.pictureBox1.Location = new System.Drawing.Point(278, 159);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(289, 249);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // rbtnCoin4
            // 
            this.rbtnCoin4.AutoSize = true;
            this.rbtnCoin4.Location = new System.Drawing.Point(240, 78);
            this.rbtnCoin4.Name = "rbtnCoin4";
            this.rbtnCoin4.Size = new System.Drawing.Size(27, 26);
            this.rbtnCoin4.TabIndex = 0;
            this.rbtnCoin4.TabStop = true;
            this.rbtnCoin4.UseVisualStyleBackColor = true;
            this.rbtnCoin4.Click += new System.EventHandler(this.rbtnCoin4_Click);
            // 
            // RechargeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(875, 657);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.linkMessage);
            this.Controls.Add(this.btnComplete);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lblDiscountRight);
            this.Controls.Add(this.expire_in);
            this.Controls.Add(this.lblDiscountLeft);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblDiscount);
            this.Controls.Add(this.lblPayPrice);
            this.Controls.Add(this.picQR);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.rbtnCoin4);
            this.Controls.Add(this.rbtnCoin3);
            this.Controls.Add(this.rbtnCoin2);
            this.Controls.Add(this.rbtnCoin1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RechargeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "充值";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RechargeForm_FormClosing);
            this.Load += new System.EventHandler(this.RechargeForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picQR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton rbtnCoin1;
        private System.Windows.Forms.RadioButton rbtnCoin2;
        private System.Windows.Forms.RadioButton rbtnCoin3;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox picQR;
        private System.Windows.Forms.Label lblPayPrice;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblDiscountLeft;
        private System.Windows.Forms.Label expire_in;
        private System.Windows.Forms.Label lblDiscountRight;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnComplete;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblDiscount;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkMessage;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton rbtnCoin4;
    }
}
