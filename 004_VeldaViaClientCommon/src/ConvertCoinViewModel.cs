/*
 * Backs a window that shows the user's conversion-coin balance, the per-file and
 * per-coordinate-conversion costs and, on request, the history of past conversions. Both commands
 * run their work through AsyncRelayCommand and pass AppContext.ConvertCoinWindow and the product
 * name from the constructor to each ClientCommon call. The loaded command fills the balance, the
 * costs and the example text. The details command posts to ClientContext.ConvertCoinURL and fills
 * ConvertCoinDetails. Every property setter raises a change notification, so bindings refresh
 * whenever a command assigns a value.
 */
using SimpleMvvmToolkit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// 转坐标币详细视图模型
    /// </summary>
    public class ConvertCoinViewModel : ViewModelBase<ConvertCoinViewModel>
    {
        /// <summary>
        /// Product name handed to every ClientCommon call made by the two commands; it is set once
        /// in the constructor.
        /// </summary>
        ProductName _productName;

        public ConvertCoinViewModel(ProductName productName)
        {
            _productName = productName;
        }

        private int convertCoin;
        /// <summary>
        /// 转换坐标币
        /// </summary>
        public int ConvertCoin
        {
            get { return convertCoin; }
            set
            {
                convertCoin = value;
                NotifyPropertyChanged(m => m.ConvertCoin);
            }
        }

        private ObservableCollection<ConvertCoinDetailModel> _convertCoinDetails;
        /// <summary>
        /// 详细
        /// </summary>
        public ObservableCollection<ConvertCoinDetailModel> ConvertCoinDetails
        {
            get => _convertCoinDetails;
            set
            {
                _convertCoinDetails = value;
                NotifyPropertyChanged(m => m.ConvertCoinDetails);
            }
        }

        private int _everyFileCoin;
        /// <summary>
        /// 每个文件
        /// </summary>
        public int EveryFileCoin
        {
            get { return _everyFileCoin; }
            set
            {
                _everyFileCoin = value;
                NotifyPropertyChanged(m => m.EveryFileCoin);
            }
        }

        private int _coordConvertCoin;
        /// <summary>
        /// 每次坐标系转换
        /// </summary>
        public int CoordConvertCoin
        {
            get { return _coordConvertCoin; }
            set
            {
                _coordConvertCoin = value;
                NotifyPropertyChanged(m => m.CoordConvertCoin);
            }
        }

        private string _exampleText;
        /// <summary>
        /// 举例文本
        /// </summary>
        public string ExampleText
        {
            get => _exampleText;
            set
            {
                _exampleText = value;
                NotifyPropertyChanged(m => m.ExampleText);
            }
        }

        /// <summary>
        /// Starts visible; the details command collapses it when a load begins, and this class
        /// never sets it back to Visible.
        /// </summary>
        private Visibility _loadButtonVisibility = Visibility.Visible;
        /// <summary>
        /// 加载按钮的Visibility
        /// </summary>
        public Visibility LoadButtonVisibility
        {
            get => _loadButtonVisibility;
            set
            {
                _loadButtonVisibility = value;
                NotifyPropertyChanged(m => m.LoadButtonVisibility);
            }
        }

        private bool _isBusy;
        /// <summary>
        /// 忙
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyPropertyChanged(m => m.IsBusy);
            }
        }

        /// <summary>
        /// 视图加载事件命令
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                // Runs in order: token check, user lookup, then cost config lookup; a lookup that
                // returns null leaves its properties at their previous values.
                Action action = new Action(() =>
                {
                    ClientCommon.CheckTokenAndLogin(AppContext.ConvertCoinWindow, _productName);

                    var user = ClientCommon.GetUser(AppContext.ConvertCoinWindow, _productName, ClientContext.CallExeVersion.ToString());

                    if (user != null)
                    {
                        //转换坐标币
                        ConvertCoin = user.ConvertCoin;
                    }

                    var convertCoinConfig = ClientCommon.GetConvertCoinConfig(AppContext.ConvertCoinWindow, _productName, ClientContext.CallExeVersion.ToString());

                    if (convertCoinConfig != null)
                    {
                        EveryFileCoin = convertCoinConfig.EveryFileConvertCoin;
                        CoordConvertCoin = convertCoinConfig.CoordConvertCoin;

                        // Only the last two numbers are computed and the rest is fixed text; with
                        // EveryFileCoin 5 and CoordConvertCoin 20 the text shows 10x4+20=40.
                        ExampleText = $"例如\n转换10份坐标文件昰\n（4×10+25=65）个坐标币,\n10x4+{CoordConvertCoin}={4 * EveryFileCoin + CoordConvertCoin}个坐标币\n您的坐标币是\n（{EveryFileCoin}/份+{CoordConvertCoin}/次坐标转换）";
                    }
                });
                // The getter builds a new command object on each read, so the action is wrapped
                // afresh every time a binding fetches the property.
                return new AsyncRelayCommand(action);
            }
        }

        /// <summary>
        /// 加载转坐标币
        /// </summary>
        public ICommand LoadConvertCoinDetailsCommand
        {
            get
            {
                Action action = new Action(() =>
                {
                    // Without a token nothing happens: the button stays visible and IsBusy is not
                    // touched.
                    if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
                    {
                        IsBusy = true;
                        // Hidden before the request goes out, so the button cannot be pressed
                        // again while loading.
                        LoadButtonVisibility = Visibility.Collapsed;
                        StringBuilder content = new StringBuilder();
                        var response = ClientCommon.PostDataAndAutoLogin(AppContext.ConvertCoinWindow, _productName, ClientContext.CallExeVersion.ToString(), content.ToString(), ClientContext.ConvertCoinURL, "获取历史转坐标币记录", null);

                        // On a null or unsuccessful response, ConvertCoinDetails keeps its
                        // previous value and only IsBusy is reset.
                        if (response != null && response.success)
                        {
                            // response.data is turned into text and deserialized as a JSON array
                            // of detail records, which seeds a fresh collection that replaces the
                            // old one rather than adding to it.
                            ConvertCoinDetails = new ObservableCollection<ConvertCoinDetailModel>(Newtonsoft.Json.JsonConvert.DeserializeObject<List<ConvertCoinDetailModel>>(response.data.ToString()));
                        }
                        // Reached on both the success and the failure path, but skipped if the
                        // post or the deserialization throws.
                        IsBusy = false;
                    }
                });
                return new AsyncRelayCommand(action);
            }
        }
    }
}
