/*
 * Drives four linked drop-down lists for province, city, piece area and town, each filled from
 * ClientCommon only when opened or when its property is set. Each list's items sit in a field
 * bound through a BindingSource, so a combo box's SelectedIndex is used directly as an index into
 * that field. Changing a selection sets the DataSource of every lower list to null, which both
 * empties it and marks it for reloading, and then raises a public event. A lower list loads only
 * under a usable parent: cities need a selected province, piece areas a city with a Code, towns a
 * piece area with a Code. Properties must therefore be set from the top down.
 */
using VeldaVia.Client.Common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GMapDownload
{
    public partial class UCRegion : UserControl
    {

        /// <summary>
        /// Each field holds the same list that its combo box is bound to, so item i in the combo
        /// box is item i here.
        /// </summary>
        List<Province> provinces = null;
        List<City> cities = null;
        List<Piecearea> pieceareas = null;
        List<Town> towns = null;

        /// <summary>
        /// When true, the city, piece area and town loaders put an entry named "全部" with no Code
        /// first. The setting only affects lists loaded after it changes.
        /// </summary>
        bool isShowAllItem = true;
        public bool IsShowAllItem
        {
            get
            {
                return this.isShowAllItem;
            }
            set
            {
                this.isShowAllItem = value;
            }
        }

        public UCRegion()
        {
            InitializeComponent();
        }

        #region 属性
        public Province Province
        {
            get
            {
                // Returns null both when nothing is selected and when the selected entry has no
                // Code.
                if (cbProvince.SelectedIndex > -1)
                {
                    Province province = provinces[cbProvince.SelectedIndex];
                    if (province.Code != null)
                        return province;
                }
                return null;
            }
            set
            {
                // Null clears this list and every list below it.
                if (value == null)
                {
                    cbProvince.DataSource = null;
                    cbCity.DataSource = null;
                    cbPiecearea.DataSource = null;
                    cbTown.DataSource = null;
                    return;
                }
                // LoadProvinces fetches only if cbProvince has no DataSource yet. The match is by
                // Name, not by reference. If no name matches, FindIndex gives -1, which clears the
                // selection. Setting SelectedIndex raises the change handler, so the lower lists
                // are cleared.
                LoadProvinces();
                if (provinces != null && provinces.Count > 1)
                {
                    cbProvince.SelectedIndex = provinces.FindIndex(m => m.Name == value.Name);
                }
            }
        }
        public City City
        {
            get
            {
                if (cbCity.SelectedIndex > -1)
                {
                    City city = cities[cbCity.SelectedIndex];
                    if (city.Code != null)
                        return city;
                }
                // The "全部" entry has no Code, so selecting it reads as null, the same as no
                // selection.
                return null;
            }
            set
            {
                if (value == null)
                {
                    cbCity.DataSource = null;
                    cbPiecearea.DataSource = null;
                    cbTown.DataSource = null;
                    return;
                }
                // LoadCities reads the current province selection, so Province must already be
                // set. Otherwise nothing loads and the selection is not changed.
                LoadCities();
                if (cities != null && cities.Count > 1)
                {
                    // Example: with IsShowAllItem on, cities is ["全部", A, B], so setting a City
                    // named B selects index 2.
                    cbCity.SelectedIndex = cities.FindIndex(m => m.Name == value.Name);
                }
            }
        }

        public Piecearea Piecearea
        {
            get
            {
                if (cbPiecearea.SelectedIndex > -1)
                {
                    Piecearea piecearea = pieceareas[cbPiecearea.SelectedIndex];
                    if (piecearea.Code != null)
                        return pieceareas[cbPiecearea.SelectedIndex];
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    cbPiecearea.DataSource = null;
                    cbTown.DataSource = null;
                    return;
                }
                // This needs a selected city that has a Code. If the city is "全部", nothing loads
                // and the guard below skips the selection.
                LoadPieceareas();
                if (pieceareas != null && pieceareas.Count > 1)
                {
                    cbPiecearea.SelectedIndex = pieceareas.FindIndex(m => m.Name == value.Name);
                }
            }
        }

        public Town Town
        {
            get
            {
                if (cbTown.SelectedIndex > -1)
                {
                    Town town = towns[cbTown.SelectedIndex];
                    // This getter follows the same pattern but tests the Town member written as
                    // code.
                    if (town.code != null)
                        return towns[cbTown.SelectedIndex];
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    cbTown.DataSource = null;
                    return;
                }
                LoadTowns();
                if (towns != null && towns.Count > 1)
                {
                    cbTown.SelectedIndex = towns.FindIndex(m => m.Name == value.Name);
                }
            }
        }

        #endregion

        #region 事件
        /// <summary>
        /// Provinces are fetched the first time the list is opened. Later openings reuse the
        /// binding until it is cleared.
        /// </summary>
        private void cbProvince_DropDown(object sender, EventArgs e)
        {
            LoadProvinces();
        }

        private void LoadProvinces()
        {
            if (cbProvince.DataSource == null)
            {
                // No "全部" entry is added here, so every province entry comes straight from
                // ClientCommon.
                provinces = ClientCommon.GetProvinces();
                BindingSource bindingSource = new BindingSource();
                bindingSource.DataSource = provinces;
                cbProvince.DataSource = bindingSource;
                cbProvince.DisplayMember = "Name";
                cbProvince.ValueMember = "Name";
            }
        }

        public event EventHandler Province_SelectedIndexChanged;
        private void cbProvince_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The lower lists are cleared before the event is raised. Handlers that read City,
            // Piecearea or Town then get null, because those combo boxes have no selection.
            cbCity.DataSource = null;
            cbPiecearea.DataSource = null;
            cbTown.DataSource = null;
            if (Province_SelectedIndexChanged != null)
                Province_SelectedIndexChanged(sender, e);
        }

        private void cbCity_DropDown(object sender, EventArgs e)
        {
            LoadCities();
        }

        private void LoadCities()
        {
            // Without a selected province, cbCity stays unbound, and opening it shows an empty
            // list.
            if (cbCity.DataSource == null && provinces != null && cbProvince.SelectedIndex > -1)
            {
                Province province = provinces[cbProvince.SelectedIndex];
                cities = ClientCommon.GetCities(province);
                // The entry is inserted into the list returned by GetCities before binding, so
                // indexes in cities and cbCity still line up.
                if (isShowAllItem)
                    cities.Insert(0, new City() { Name = "全部" });
                BindingSource bindingSource = new BindingSource();
                bindingSource.DataSource = cities;
                cbCity.DataSource = bindingSource;
                cbCity.DisplayMember = "Name";
                cbCity.ValueMember = "Name";
            }
        }
        public event EventHandler City_SelectedIndexChanged;
        private void cbCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the levels below the city are reset, so the province list and its selection are
            // kept.
            cbPiecearea.DataSource = null;
            cbTown.DataSource = null;
            if (City_SelectedIndexChanged != null)
                City_SelectedIndexChanged(sender, e);
        }

        private void cbPiecearea_DropDown(object sender, EventArgs e)
        {
            LoadPieceareas();
        }

        private void LoadPieceareas()
        {
            // Piece areas are fetched only for a real city. If "全部" is chosen, cbPiecearea stays
            // unbound.
            if (cbPiecearea.DataSource == null && cities != null)
            {
                Province province = provinces[cbProvince.SelectedIndex];
                if (cbCity.SelectedIndex > -1)
                {
                    City city = cities[cbCity.SelectedIndex];
                    if (city.Code != null)
                    {
                        pieceareas = ClientCommon.GetPieceareas(province, city);
                        if (isShowAllItem)
                            pieceareas.Insert(0, new Piecearea() { Name = "全部" });
                        BindingSource bindingSource = new BindingSource();
                        bindingSource.DataSource = pieceareas;
                        cbPiecearea.DataSource = bindingSource;
                        cbPiecearea.DisplayMember = "Name";
                        cbPiecearea.ValueMember = "Name";
                    }
                }
            }
        }
        public event EventHandler Piecearea_SelectedIndexChanged;
        private void cbPiecearea_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new piece area invalidates only the town list.
            cbTown.DataSource = null;
            if (Piecearea_SelectedIndexChanged != null)
                Piecearea_SelectedIndexChanged(sender, e);
        }

        private void cbTown_DropDown(object sender, EventArgs e)
        {
            LoadTowns();
        }

        private void LoadTowns()
        {
            // GetTowns is given the province Name and the selected piece area. It runs only when
            // that piece area has a Code, so choosing "全部" leaves the town list empty.
            if (cbTown.DataSource == null && pieceareas != null)
            {
                Province province = provinces[cbProvince.SelectedIndex];
                if (cbCity.SelectedIndex > -1)
                {
                    City city = cities[cbCity.SelectedIndex];
                    if (cbPiecearea.SelectedIndex > -1)
                    {
                        Piecearea piecearea = pieceareas[cbPiecearea.SelectedIndex];
                        if (piecearea.Code != null)
                        {
                            towns = ClientCommon.GetTowns(province.Name, piecearea);
                            if (isShowAllItem)
                                towns.Insert(0, new Town() { Name = "全部" });
                            // As in the other loaders, DisplayMember and ValueMember are set after
                            // binding. Both point at Name, so the combo box shows each town's
                            // Name.
                            BindingSource bindingSource = new BindingSource();
                            bindingSource.DataSource = towns;
                            cbTown.DataSource = bindingSource;
                            cbTown.DisplayMember = "Name";
                            cbTown.ValueMember = "Name";
                        }
                    }
                }
            }
        }
        #endregion
    }
}
