/*
 * Lets the user pick a province, then a city, piecearea and town from cascading combo boxes, and
 * shows record counts and file sizes for the chosen area. Each combo box is filled only when it
 * drops down or when a property setter needs it, and each list is loaded only while its combo box
 * has no data source. Changing a higher level sets the data source of every lower combo box to
 * null, so the next load fetches fresh lists for the new parent. The City and Piecearea getters
 * read from whichever region control belongs to the current DownloadType. The label handlers call
 * ClientCommon with the current Province, City and Piecearea to fill the count and size labels.
 */
using VeldaVia.Client.Common;
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using ClientProductName = VeldaVia.Client.Common.ProductName;

namespace GMapDownload
{
    public partial class DownloadCfgForm : Form
    {
        /// <summary>
        /// Reads the selected city from the control that belongs to the current DownloadType.
        /// Writing it selects the city in cbCity and copies it into the five vector region
        /// controls.
        /// </summary>
        public City City
        {
            // Each download type maps to one source. Region reads the local cbCity, and the other
            // types ask their own region user control, so the same property can give different
            // results after DownloadType changes.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (DownloadType == DownloadType.Region)
                {
                    // SelectedIndex is -1 when nothing is selected or the data source was cleared,
                    // so the Region branch then falls through to the final null.
                    if (cbCity.SelectedIndex > -1)
                    {
                        // The cities list is the list cbCity is bound to, so a combo index is also
                        // an index into cities. Index 0 is the entry that LoadCities inserts.
                        City city = cities[cbCity.SelectedIndex];
                        // The entry LoadCities inserts at index 0 sets only Name. When its Code is
                        // null, choosing it reads as no city, and the getter returns null instead
                        // of that placeholder.
                        if (city.Code != null)
                        {
                            return city;
                        }
                    }
                }
                else if (DownloadType == DownloadType.DEM)
                {
                    // DEM has its own region control with no piecearea level, which is why
                    // Piecearea has no matching branch.
                    return ucRegionDEM.City;
                }
                else if (DownloadType == DownloadType.Building)
                {
                    return ucBuildingDownloadCfg.ucRegion.City;
                }
                else if (DownloadType == DownloadType.POI)
                {
                    return ucPOIDownloadCfg.ucRegion.City;
                }
                else if (DownloadType == DownloadType.Model)
                {
                    return ucRegionBuildingModel.City;
                }
                else if (DownloadType == DownloadType.Road)
                {
                    return ucRoadDownloadCfg.ucRegion.City;
                }
                else if (DownloadType == DownloadType.Waterway || DownloadType == DownloadType.Water || DownloadType == DownloadType.Railway || DownloadType == DownloadType.Landuse || DownloadType == DownloadType.TrafficPoint || DownloadType == DownloadType.TrafficPolygon || DownloadType == DownloadType.TransportPoint || DownloadType == DownloadType.TransportPolygon || DownloadType == DownloadType.OtherVector)
                {
                    // Nine vector kinds (waterway, water, railway, landuse, the two traffic and
                    // the two transport kinds) share one region control. Any of them reads the
                    // city from ucOtherVectorDownloadCfg.
                    return ucOtherVectorDownloadCfg.ucRegion.City;
                }
                // Reached for a DownloadType no branch names, and for Region when cbCity has no
                // usable selection.
                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A null city clears the city combo and the two levels below it. The next DropDown
                // then reloads them.
                if (value == null)
                {
                    cbCity.DataSource = null;
                    cbPiecearea.DataSource = null;
                    cbTown.DataSource = null;
                }
                else
                {
                    // LoadCities binds only if cbCity has no data source and a province is
                    // selected. If cbCity is already bound, the setter searches the existing list.
                    LoadCities();
                    // A count above 1 means the list holds at least one real city besides the
                    // leading entry. If FindIndex finds no city with a matching Code it returns
                    // -1, which leaves cbCity with no selection.
                    if (cities != null && cities.Count > 1)
                    {
                        cbCity.SelectedIndex = cities.FindIndex(delegate (City province)
                        {
                            return province.Code == value.Code;
                        });
                    }
                }
                // The value is pushed to the Building, POI, Model, Road and OtherVector region
                // controls, including when it is null. IsShowAllItem is set to false before each
                // City assignment. ucRegionDEM is not written here, so the DEM branch of the
                // getter keeps its own selection.
                ucBuildingDownloadCfg.ucRegion.IsShowAllItem = false;
                ucBuildingDownloadCfg.ucRegion.City = value;
                ucPOIDownloadCfg.ucRegion.IsShowAllItem = false;
                ucPOIDownloadCfg.ucRegion.City = value;
                ucRegionBuildingModel.IsShowAllItem = false;
                ucRegionBuildingModel.City = value;
                ucRoadDownloadCfg.ucRegion.IsShowAllItem = false;
                ucRoadDownloadCfg.ucRegion.City = value;
                ucOtherVectorDownloadCfg.ucRegion.IsShowAllItem = false;
                ucOtherVectorDownloadCfg.ucRegion.City = value;
            }
        }
        /// <summary>
        /// Same pattern as City one level down. The Region branch reads cbPiecearea, the other
        /// types read their region control, and there is no DEM branch, so DEM always gives null.
        /// </summary>
        public Piecearea Piecearea
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (DownloadType == DownloadType.Region)
                {
                    if (cbPiecearea.SelectedIndex > -1)
                    {
                        // The pieceareas list is the list cbPiecearea is bound to, so the combo
                        // index is also an index into pieceareas. Index 0 is the leading entry
                        // that LoadPieceareas adds with only Name set.
                        Piecearea piecearea = pieceareas[cbPiecearea.SelectedIndex];
                        // Choosing the leading entry returns null when its Code is null, so
                        // callers see no piecearea rather than the placeholder.
                        if (piecearea.Code != null)
                        {
                            return piecearea;
                        }
                    }
                }
                else if (DownloadType == DownloadType.Building)
                {
                    return ucBuildingDownloadCfg.ucRegion.Piecearea;
                }
                else if (DownloadType == DownloadType.POI)
                {
                    return ucPOIDownloadCfg.ucRegion.Piecearea;
                }
                else if (DownloadType == DownloadType.Model)
                {
                    return ucRegionBuildingModel.Piecearea;
                }
                else if (DownloadType == DownloadType.Road)
                {
                    return ucRoadDownloadCfg.ucRegion.Piecearea;
                }
                else if (DownloadType == DownloadType.Waterway || DownloadType == DownloadType.Water || DownloadType == DownloadType.Railway || DownloadType == DownloadType.Landuse || DownloadType == DownloadType.TrafficPoint || DownloadType == DownloadType.TrafficPolygon || DownloadType == DownloadType.TransportPoint || DownloadType == DownloadType.TransportPolygon || DownloadType == DownloadType.OtherVector)
                {
                    return ucOtherVectorDownloadCfg.ucRegion.Piecearea;
                }
                // Also reached for DEM and for any type no branch names.
                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Clearing the piecearea also clears the town combo, because towns are loaded for
                // a specific piecearea.
                if (value == null)
                {
                    cbPiecearea.DataSource = null;
                    cbTown.DataSource = null;
                }
                else
                {
                    // LoadPieceareas binds only when cbPiecearea is empty and the selected city
                    // has a non-null Code. Set City first so that the list can load.
                    LoadPieceareas();
                    // As in the City setter, FindIndex matches on Code. It returns -1 when no
                    // entry matches, which clears the selection.
                    if (pieceareas != null && pieceareas.Count > 1)
                    {
                        cbPiecearea.SelectedIndex = pieceareas.FindIndex(delegate (Piecearea piecearea)
                        {
                            return piecearea.Code == value.Code;
                        });
                    }
                }
                // The same five region controls as in the City setter receive the piecearea, each
                // with IsShowAllItem set to false first. ucRegionDEM is left out here as well.
                ucBuildingDownloadCfg.ucRegion.IsShowAllItem = false;
                ucBuildingDownloadCfg.ucRegion.Piecearea = value;
                ucPOIDownloadCfg.ucRegion.IsShowAllItem = false;
                ucPOIDownloadCfg.ucRegion.Piecearea = value;
                ucRegionBuildingModel.IsShowAllItem = false;
                ucRegionBuildingModel.Piecearea = value;
                ucRoadDownloadCfg.ucRegion.IsShowAllItem = false;
                ucRoadDownloadCfg.ucRegion.Piecearea = value;
                ucOtherVectorDownloadCfg.ucRegion.IsShowAllItem = false;
                ucOtherVectorDownloadCfg.ucRegion.Piecearea = value;
            }
        }
        /// <summary>
        /// Unlike City and Piecearea, Town ignores DownloadType and always reads the local cbTown.
        /// </summary>
        public Town Town
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (cbTown.SelectedIndex > -1)
                {
                    // The towns list is the list cbTown is bound to. Index 0 is the placeholder
                    // that LoadTowns inserts.
                    Town town = towns[cbTown.SelectedIndex];
                    // Town exposes its key as the lower-case code member, and the setter's
                    // FindIndex matches on it too. A placeholder whose code is null returns null.
                    if (town.code != null)
                    {
                        return town;
                    }
                }
                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A null town only clears cbTown and returns early, because there is no lower
                // level and no region control to update.
                if (value == null)
                {
                    cbTown.DataSource = null;
                    return;
                }
                // LoadTowns needs a selected province, a city index and a piecearea with a
                // non-null Code. Without them, cbTown stays unbound and the selection below is
                // skipped.
                LoadTowns();
                if (towns != null && towns.Count > 1)
                {
                    // Count above 1 skips a list that holds only the placeholder. An unknown code
                    // makes FindIndex return -1, which clears the selection.
                    cbTown.SelectedIndex = towns.FindIndex(delegate (Town town)
                    {
                        return town.code == value.code;
                    });
                }
            }
        }
        /// <summary>
        /// Provinces load the first time the list drops down, not when the form is built.
        /// </summary>
        private void cbProvince_DropDown(object sender, EventArgs e)
        {
            LoadProvinces();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadProvinces()
        {
            // The null check makes this a one-time load. After that, the bound provinces list is
            // reused until something clears the data source.
            if (cbProvince.DataSource == null)
            {
                provinces = ClientCommon.GetProvinces(null, false);
                // The BindingSource wraps the list. DisplayMember shows Name and ValueMember
                // exposes Code for each province.
                BindingSource bs = new BindingSource();
                bs.DataSource = provinces;
                cbProvince.DataSource = bs;
                cbProvince.DisplayMember = "Name";
                cbProvince.ValueMember = "Code";
            }
        }
        /// <summary>
        /// A new province invalidates every level below it. Clearing the three data sources makes
        /// each Load method fetch again for the new province on its next DropDown.
        /// </summary>
        private void cbProvince_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbCity.DataSource = null;
            cbPiecearea.DataSource = null;
            cbTown.DataSource = null;
        }

        /// <summary>
        /// Lazily loads cities for the selected province when the list drops down.
        /// </summary>
        private void cbCity_DropDown(object sender, EventArgs e)
        {
            LoadCities();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadCities()
        {
            // Cities load only when a province is selected, since provinces is indexed by
            // cbProvince.SelectedIndex.
            if (cbCity.DataSource == null && provinces != null && cbProvince.SelectedIndex > -1)
            {
                // Both lists are read with the same index because cbProvince is bound to
                // provinces.
                Province province = provinces[cbProvince.SelectedIndex];
                cities = ClientCommon.GetCities(province, null, false);
                // The leading entry sets only Name. Every real city moves up one place, so the
                // first city from GetCities ends up at combo index 1.
                cities.Insert(0, new City() { Name = "全部乡镇街道" });

                BindingSource bs = new BindingSource();
                bs.DataSource = cities;
                cbCity.DataSource = bs;
                cbCity.DisplayMember = "Name";
                cbCity.ValueMember = "Code";
            }
        }
        /// <summary>
        /// A new city invalidates the piecearea and town lists.
        /// </summary>
        private void cbCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbPiecearea.DataSource = null;
            cbTown.DataSource = null;
        }
        private void cbPiecearea_DropDown(object sender, EventArgs e)
        {
            LoadPieceareas();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadPieceareas()
        {
            // Requires cities to have been loaded. Nothing is bound while cbPiecearea already has
            // a data source.
            if (cbPiecearea.DataSource == null && cities != null)
            {
                // Reads the province with cbProvince's current index. GetPieceareas needs both
                // province and city.
                Province province = provinces[cbProvince.SelectedIndex];

                if (cbCity.SelectedIndex > -1)
                {
                    City city = cities[cbCity.SelectedIndex];
                    // The city placeholder has no Code, so choosing it leaves cbPiecearea empty
                    // instead of loading pieceareas.
                    if (city.Code != null)
                    {
                        pieceareas = ClientCommon.GetPieceareas(province, city, null, false);
                        // As with cities, a placeholder at index 0 shifts the real pieceareas to
                        // index 1 and up, and the Piecearea getter reads the placeholder as null.
                        pieceareas.Insert(0, new Piecearea() { Name = "全部村庄社区" });

                        BindingSource bs = new BindingSource();
                        bs.DataSource = pieceareas;
                        cbPiecearea.DataSource = bs;
                        cbPiecearea.DisplayMember = "Name";
                        cbPiecearea.ValueMember = "Code";
                    }
                }
            }
        }
        /// <summary>
        /// A new piecearea invalidates only the town list.
        /// </summary>
        private void cbPiecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbTown.DataSource = null;
        }
        private void cbTown_DropDown(object sender, EventArgs e)
        {
            LoadTowns();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTowns()
        {
            // Loads only once pieceareas exist and cbTown is unbound.
            if (cbTown.DataSource == null && pieceareas != null)
            {
                Province province = provinces[cbProvince.SelectedIndex];

                if (cbCity.SelectedIndex > -1)
                {
                    // Checks that the city combo and the piecearea combo both have a selection.
                    // Only the piecearea is passed on.
                    if (cbPiecearea.SelectedIndex > -1)
                    {
                        Piecearea piecearea = pieceareas[cbPiecearea.SelectedIndex];
                        if (piecearea.Code != null)
                        {
                            // GetTowns receives the province by Name, not as the Province object.
                            towns = ClientCommon.GetTowns(province.Name, piecearea, null, false);
                            // The placeholder at index 0 shifts the real towns up by one and reads
                            // as null through the Town getter.
                            towns.Insert(0, new Town() { Name = "全部网格(小区)" });

                            BindingSource bs = new BindingSource();
                            bs.DataSource = towns;
                            cbTown.DataSource = bs;
                            cbTown.DisplayMember = "Name";
                            cbTown.ValueMember = "Code";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the building count and size labels only when province, city and piecearea are all
        /// set. For example, choosing the piecearea placeholder makes Piecearea null, so the labels
        /// are cleared and hidden.
        /// </summary>
        private void ucBuildingDownloadCfg_Piecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Province != null && City != null && Piecearea != null)
            {
                lblBuildingCountTitle.Visible = true;
                lblBuildingSizeTitle.Visible = true;
                // With DownloadType Building, City and Piecearea come from
                // ucBuildingDownloadCfg.ucRegion, the control that raised this event.
                VectorDataInfo info = ClientCommon.GetBuildingInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                lblBuildingCount.Text = info.Count.ToString();
                // FileSize is shown as returned, with " MB" appended and no conversion here.
                lblBuildingFileSize.Text = info.FileSize.ToString() + " MB";
            }
            else
            {
                // Blank text and hidden titles leave no stale numbers from an earlier selection.
                lblBuildingCount.Text = "";
                lblBuildingCountTitle.Visible = false;
                lblBuildingFileSize.Text = "";
                lblBuildingSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Same rule as the building handler: a POI count and size are fetched only when all three
        /// region levels are set.
        /// </summary>
        private void ucPOIDownloadCfg_Piecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Province != null && City != null && Piecearea != null)
            {
                lblPOICountTitle.Visible = true;
                lblPOIFileSizeTitle.Visible = true;
                VectorDataInfo info = ClientCommon.GetPOIInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                lblPOICount.Text = info.Count.ToString();
                lblPOIFileSize.Text = info.FileSize.ToString() + " MB";
            }
            else
            {
                lblPOICount.Text = "";
                lblPOICountTitle.Visible = false;
                lblPOIFileSize.Text = "";
                lblPOIFileSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// DEM needs only a province. Its single size value goes into label23, and
        /// lblDEMFileSizeTitle is shown or hidden to match.
        /// </summary>
        private void ucRegionDEM_Province_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Province != null)
            {
                label23.Text = ClientCommon.GetDEMFileSize(ClientProductName.VeldaVia, Province).ToString() + " MB";
                lblDEMFileSizeTitle.Visible = true;
            }
            else
            {
                label23.Text = "";
                lblDEMFileSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Model data also needs province, city and piecearea together. City and Piecearea read
        /// from ucRegionBuildingModel when DownloadType is Model.
        /// </summary>
        private void ucRegionModel_Piecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Province != null && City != null && Piecearea != null)
            {
                lblModelCountTitle.Visible = true;
                lblModelFileSizeTitle.Visible = true;
                VectorDataInfo info = ClientCommon.GetModelInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                lblModelCount.Text = info.Count.ToString();
                lblModelFileSize.Text = info.FileSize.ToString() + " MB";
            }
            else
            {
                lblModelCount.Text = "";
                lblModelCountTitle.Visible = false;
                lblModelFileSize.Text = "";
                lblModelFileSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Road data has a looser rule than building data, so a province-wide or city-wide query
        /// can still show figures.
        /// </summary>
        private void ucRoadDownloadCfg_Piecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The province alone counts only when isVectorProvinceUse is true, while any non-null
            // City or Piecearea counts on its own. For example, with the flag false and City and
            // Piecearea null, the labels are cleared. With the flag true and a province set,
            // GetRoadInfo is called with null City and Piecearea.
            if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
            {
                lblRoadCountTitle.Visible = true;
                lblRoadSizeTitle.Visible = true;
                VectorDataInfo info = ClientCommon.GetRoadInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                lblRoadCount.Text = info.Count.ToString();
                lblRoadFileSize.Text = info.FileSize.ToString() + " MB";
            }
            else
            {
                lblRoadCount.Text = "";
                lblRoadCountTitle.Visible = false;
                lblRoadFileSize.Text = "";
                lblRoadSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Uses the same scope rule as the road handler for the eight other vector kinds, fetching
        /// each kind only when its check box is checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ucOtherVectorDownloadCfg_Piecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All kinds share this one scope test, so when it passes, only the checked kinds are
            // queried.
            if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
            {
                // An unchecked kind is skipped here, and its labels keep whatever text they had
                // before. Only the else branch below blanks every kind.
                if (chkWaterway.Checked)
                {
                    lblWaterwayCountTitle.Visible = true;
                    lblWaterwaySizeTitle.Visible = true;
                    VectorDataInfo infoWaterway = ClientCommon.GetWaterwayInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblWaterwayCount.Text = infoWaterway.Count.ToString();
                    lblWaterwayFileSize.Text = infoWaterway.FileSize.ToString() + " MB";
                }

                if (chkWater.Checked)
                {
                    lblWaterCountTitle.Visible = true;
                    lblWaterSizeTitle.Visible = true;
                    VectorDataInfo infoWater = ClientCommon.GetWaterInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblWaterCount.Text = infoWater.Count.ToString();
                    lblWaterFileSize.Text = infoWater.FileSize.ToString() + " MB";
                }

                if (chkRailway.Checked)
                {
                    lblRailwayCountTitle.Visible = true;
                    lblRailwaySizeTitle.Visible = true;
                    VectorDataInfo infoRailway = ClientCommon.GetRailwayInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblRailwayCount.Text = infoRailway.Count.ToString();
                    lblRailwayFileSize.Text = infoRailway.FileSize.ToString() + " MB";
                }

                if (chkLanduse.Checked)
                {
                    lblLanduseCountTitle.Visible = true;
                    lblLanduseSizeTitle.Visible = true;
                    VectorDataInfo infoLanduse = ClientCommon.GetLanduseInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblLanduseCount.Text = infoLanduse.Count.ToString();
                    lblLanduseFileSize.Text = infoLanduse.FileSize.ToString() + " MB";
                }

                if (chkTrafficPoint.Checked)
                {
                    lblTrafficPointCountTitle.Visible = true;
                    lblTrafficPointSizeTitle.Visible = true;
                    VectorDataInfo infoTrafficPoint = ClientCommon.GetTrafficPointInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblTrafficPointCount.Text = infoTrafficPoint.Count.ToString();
                    lblTrafficPointFileSize.Text = infoTrafficPoint.FileSize.ToString() + " MB";
                }

                if (chkTrafficPolygon.Checked)
                {
                    lblTrafficPolygonCountTitle.Visible = true;
                    lblTrafficPolygonSizeTitle.Visible = true;
                    VectorDataInfo infoTrafficPolygon = ClientCommon.GetTrafficPolygonInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblTrafficPolygonCount.Text = infoTrafficPolygon.Count.ToString();
                    lblTrafficPolygonFileSize.Text = infoTrafficPolygon.FileSize.ToString() + " MB";
                }

                if (chkTransportPoint.Checked)
                {
                    lblTransportPointCountTitle.Visible = true;
                    lblTransportPointSizeTitle.Visible = true;
                    VectorDataInfo infoTransportPoint = ClientCommon.GetTransportPointInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblTransportPointCount.Text = infoTransportPoint.Count.ToString();
                    lblTransportPointFileSize.Text = infoTransportPoint.FileSize.ToString() + " MB";
                }

                if (chkTransportPolygon.Checked)
                {
                    lblTransportPolygonCountTitle.Visible = true;
                    lblTransportPolygonSizeTitle.Visible = true;
                    VectorDataInfo infoTransportPolygon = ClientCommon.GetTransportPolygonInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblTransportPolygonCount.Text = infoTransportPolygon.Count.ToString();
                    lblTransportPolygonFileSize.Text = infoTransportPolygon.FileSize.ToString() + " MB";
                }
            }
            else
            {
                // When the scope test fails, all eight kinds are blanked and their titles hidden,
                // whatever the check boxes say.
                lblWaterwayCount.Text = "";
                lblWaterwayCountTitle.Visible = false;
                lblWaterwayFileSize.Text = "";
                lblWaterwaySizeTitle.Visible = false;

                lblWaterCount.Text = "";
                lblWaterCountTitle.Visible = false;
                lblWaterFileSize.Text = "";
                lblWaterSizeTitle.Visible = false;

                lblRailwayCount.Text = "";
                lblRailwayCountTitle.Visible = false;
                lblRailwayFileSize.Text = "";
                lblRailwaySizeTitle.Visible = false;

                lblLanduseCount.Text = "";
                lblLanduseCountTitle.Visible = false;
                lblLanduseFileSize.Text = "";
                lblLanduseSizeTitle.Visible = false;

                lblTrafficPointCount.Text = "";
                lblTrafficPointCountTitle.Visible = false;
                lblTrafficPointFileSize.Text = "";
                lblTrafficPointSizeTitle.Visible = false;

                lblTrafficPolygonCount.Text = "";
                lblTrafficPolygonCountTitle.Visible = false;
                lblTrafficPolygonFileSize.Text = "";
                lblTrafficPolygonSizeTitle.Visible = false;

                lblTransportPointCount.Text = "";
                lblTransportPointCountTitle.Visible = false;
                lblTransportPointFileSize.Text = "";
                lblTransportPointSizeTitle.Visible = false;

                lblTransportPolygonCount.Text = "";
                lblTransportPolygonCountTitle.Visible = false;
                lblTransportPolygonFileSize.Text = "";
                lblTransportPolygonSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Checking a kind fetches its figures right away, using the same scope test as the vector
        /// handler. Unchecking it blanks its labels.
        /// </summary>
        private void chkWaterway_CheckedChanged(object sender, EventArgs e)
        {
            if (chkWaterway.Checked)
            {
                // The scope is re-evaluated here, so checking a box with no usable region shows
                // nothing rather than querying.
                if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
                {
                    lblWaterwayCountTitle.Visible = true;
                    lblWaterwaySizeTitle.Visible = true;
                    VectorDataInfo infoWaterway = ClientCommon.GetWaterwayInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblWaterwayCount.Text = infoWaterway.Count.ToString();
                    lblWaterwayFileSize.Text = infoWaterway.FileSize.ToString() + " MB";
                }
                else
                {
                    lblWaterwayCount.Text = "";
                    lblWaterwayCountTitle.Visible = false;
                    lblWaterwayFileSize.Text = "";
                    lblWaterwaySizeTitle.Visible = false;
                }
            }
            else
            {
                // Unchecked means the kind is not wanted, so its figures are cleared even when a
                // region is set.
                lblWaterwayCount.Text = "";
                lblWaterwayCountTitle.Visible = false;
                lblWaterwayFileSize.Text = "";
                lblWaterwaySizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Same as the waterway handler, for water: fetch on check when the scope test passes,
        /// otherwise clear.
        /// </summary>
        private void chkWater_CheckedChanged(object sender, EventArgs e)
        {
            if (chkWater.Checked)
            {
                if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
                {
                    lblWaterCountTitle.Visible = true;
                    lblWaterSizeTitle.Visible = true;
                    VectorDataInfo infoWater = ClientCommon.GetWaterInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblWaterCount.Text = infoWater.Count.ToString();
                    lblWaterFileSize.Text = infoWater.FileSize.ToString() + " MB";
                }
                else
                {
                    lblWaterCount.Text = "";
                    lblWaterCountTitle.Visible = false;
                    lblWaterFileSize.Text = "";
                    lblWaterSizeTitle.Visible = false;
                }
            }
            else
            {
                lblWaterCount.Text = "";
                lblWaterCountTitle.Visible = false;
                lblWaterFileSize.Text = "";
                lblWaterSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Same as the waterway handler, for railway data.
        /// </summary>
        private void chkRailway_CheckedChanged(object sender, EventArgs e)
        {
            if (chkRailway.Checked)
            {
                if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
                {
                    lblRailwayCountTitle.Visible = true;
                    lblRailwaySizeTitle.Visible = true;
                    VectorDataInfo infoRailway = ClientCommon.GetRailwayInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblRailwayCount.Text = infoRailway.Count.ToString();
                    lblRailwayFileSize.Text = infoRailway.FileSize.ToString() + " MB";
                }
                else
                {
                    lblRailwayCount.Text = "";
                    lblRailwayCountTitle.Visible = false;
                    lblRailwayFileSize.Text = "";
                    lblRailwaySizeTitle.Visible = false;
                }
            }
            else
            {
                lblRailwayCount.Text = "";
                lblRailwayCountTitle.Visible = false;
                lblRailwayFileSize.Text = "";
                lblRailwaySizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Same as the waterway handler, for landuse data.
        /// </summary>
        private void chkLanduse_CheckedChanged(object sender, EventArgs e)
        {
            if (chkLanduse.Checked)
            {
                if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
                {
                    lblLanduseCountTitle.Visible = true;
                    lblLanduseSizeTitle.Visible = true;
                    VectorDataInfo infoLanduse = ClientCommon.GetLanduseInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblLanduseCount.Text = infoLanduse.Count.ToString();
                    lblLanduseFileSize.Text = infoLanduse.FileSize.ToString() + " MB";
                }
                else
                {
                    lblLanduseCount.Text = "";
                    lblLanduseCountTitle.Visible = false;
                    lblLanduseFileSize.Text = "";
                    lblLanduseSizeTitle.Visible = false;
                }
            }
            else
            {
                lblLanduseCount.Text = "";
                lblLanduseCountTitle.Visible = false;
                lblLanduseFileSize.Text = "";
                lblLanduseSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Same as the waterway handler, for traffic point data.
        /// </summary>
        private void chkTrafficPoint_CheckedChanged(object sender, EventArgs e)
        {
            if (chkTrafficPoint.Checked)
            {
                if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
                {
                    lblTrafficPointCountTitle.Visible = true;
                    lblTrafficPointSizeTitle.Visible = true;
                    VectorDataInfo infoTrafficPoint = ClientCommon.GetTrafficPointInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblTrafficPointCount.Text = infoTrafficPoint.Count.ToString();
                    lblTrafficPointFileSize.Text = infoTrafficPoint.FileSize.ToString() + " MB";
                }
                else
                {
                    lblTrafficPointCount.Text = "";
                    lblTrafficPointCountTitle.Visible = false;
                    lblTrafficPointFileSize.Text = "";
                    lblTrafficPointSizeTitle.Visible = false;
                }
            }
            else
            {
                lblTrafficPointCount.Text = "";
                lblTrafficPointCountTitle.Visible = false;
                lblTrafficPointFileSize.Text = "";
                lblTrafficPointSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// Same as the waterway handler, for traffic polygon data.
        /// </summary>
        private void chkTrafficPolygon_CheckedChanged(object sender, EventArgs e)
        {
            if (chkTrafficPolygon.Checked)
            {
                if ((isVectorProvinceUse && Province != null) || (City != null || Piecearea != null))
                {
                    lblTrafficPolygonCountTitle.Visible = true;
                    lblTrafficPolygonSizeTitle.Visible = true;
                    VectorDataInfo infoTrafficPolygon = ClientCommon.GetTrafficPolygonInfo(ClientProductName.VeldaVia, Province, City, Piecearea);
                    lblTrafficPolygonCount.Text = infoTrafficPolygon.Count.ToString();
                    lblTrafficPolygonFileSize.Text = infoTrafficPolygon.FileSize.ToString() + " MB";
                }
                else
                {
                    lblTrafficPolygonCount.Text = "";
                    lblTrafficPolygonCountTitle.Visible = false;
                    lblTrafficPolygonFileSize.Text = "";
                    lblTrafficPolygonSizeTitle.Visible = false;
                }
            }
            else
            {
                lblTrafficPolygonCount.Text = "";
                lblTrafficPolygonCountTitle.Visible = false;
                lblTrafficPolygonFileSize.Text = "";
                lblTrafficPolygonSizeTitle.Visible = false;
            }
        }
    }
}
