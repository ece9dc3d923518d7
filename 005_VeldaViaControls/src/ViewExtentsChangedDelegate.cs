namespace VeldaVia.Controls
{
    /// <summary>
    /// 地图视图范围改变时通知宿主；sender 为地图。
    /// </summary>
    public delegate void ViewExtentsChangedDelegate(object sender);
}
