/*
 * Filters the captures of one asset project by asset, retailer, region and store. The constructor
 * loads the project's captures from the local database and looks up each capture's store, then
 * that store's retailer and region. From these it fills four picker lists without repeats and
 * builds one wrapper per capture. Buff holds that full wrapper list, and Wrapper holds the list
 * currently shown. FilterList narrows Buff by every selection that is not null, sends the result
 * to subscribers of "UpdateWrapper" and pops the page through the static Navigation. ClearPickers
 * resets the four picker indexes.
 */
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    public class Filter : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every Filter instance shares one navigation; FilterList pops through it, so
        /// it must be assigned before that command runs.
        /// </summary>
        public static INavigation Navigation;
        private List<AssetCapture> _elements;
        private List<AssetCapture> _assetCollection;
        private List<Retailers> _retailersCollection;
        private List<Stores> _storesCollection;
        private List<Regions> _regionsCollection;
        private AssetProject _asset;
        /// <summary>
        /// Current list of wrappers; it is replaced by the result of each FilterList run that has
        /// at least one selection.
        /// </summary>
        private List<AssetWrapper> wrapper;
        /// <summary>
        /// Full list built by the constructor; every filter run starts from it.
        /// </summary>
        private List<AssetWrapper> buffer;
        private Categories _category;
        private AssetCapture _selectedAsset;
        private Retailers _selectedRetailer;
        private Regions _selectedRegion;
        private Stores _selectedStore;
        /// <summary>
        /// These are loop temporaries in the constructor and also back the Store, Retailer and
        /// Region properties, so after construction those properties return the records of the last
        /// capture.
        /// </summary>
        private Stores _store;
        private Retailers _retailer;
        private Regions _region;
        private int _assetIndex;
        private int _retailerIndex;
        private int _regionIndex;
        private int _storeIndex;

        public Filter(AssetProject asset)
        {
            this.Asset = asset;
            // Asset must be non-null here, because its id selects the captures to load.
            this.Elements = DBMethods.GetAssetCaptures(this.Asset.id);
            foreach (var item in this.Elements)
            {
                _store = DBMethods.GetStoresByPk(item.storeid);
                _retailer = DBMethods.GetRetailerByPk(_store.retailerid);
                _region = DBMethods.GetRegionByPk(_store.regionid);
                // Stores, retailers and regions are deduplicated by name, so records sharing a
                // name appear once, as the first one met; the store filter matches by name, so it
                // keeps the captures of every store of that name. Assets are deduplicated by
                // assetelementid instead.
                if (this.StoresCollection.Find(e => e.name == _store.name) == null)
                    this.StoresCollection.Add(_store);
                if (this.RetailersCollection.Find(e => e.name == _retailer.name) == null)
                    this.RetailersCollection.Add(_retailer);
                if (this.RegionsCollection.Find(e => e.name == _region.name) == null)
                    this.RegionsCollection.Add(_region);
                if (this.AssetCollection.Find(e => e.assetelementid == item.assetelementid) == null)
                    this.AssetCollection.Add(item);
                // One wrapper is added for every capture, whether or not its store, retailer,
                // region or asset was already in a picker list.
                Wrapper.Add(new AssetWrapper { capturedAsset = item, store = _store, retailer = _retailer, region = _region });
            }
            // buffer points at the same list object as Wrapper; FindAll in FilterList returns new
            // lists, so this shared list stays complete.
            buffer = Wrapper;
            // Index -1 marks no picker choice; ClearPickers sets the same values.
            this.AssetIndex = -1;
            this.RetailerIndex = -1;
            this.RegionIndex = -1;
            this.StoreIndex = -1;
        }

        public AssetProject Asset
        {
            get
            {
                return _asset;
            }

            set
            {
                _asset = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Asset"));
            }
        }

        public Retailers Retailer
        {
            get
            {
                // Lazily stores an empty record, so this getter never returns null even when the
                // project has no captures.
                return this._retailer = this._retailer ?? new Retailers();
            }
            set
            {
                this._retailer = value;
            }
        }
        public Regions Region
        {
            get
            {
                return this._region = this._region ?? new Regions();
            }
            set
            {
                this._region = value;
            }
        }
        public Stores Store
        {
            get
            {
                return this._store = this._store ?? new Stores();
            }
            set
            {
                this._store = value;
            }
        }
        public List<AssetWrapper> Wrapper
        {
            get
            {
                return wrapper ?? (wrapper = new List<AssetWrapper>());
            }
            set
            {
                wrapper = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Wrapper"));
            }
        }
        public List<AssetWrapper> Buff
        {
            get
            {
                return buffer ?? (buffer = new List<AssetWrapper>());
            }
            set
            {
                buffer = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Buff"));
            }
        }
        public Categories Category { get { return _category; } set { _category = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Category")); } }
        public List<AssetCapture> Elements { get { return _elements ?? (_elements = new List<AssetCapture>()); } set { _elements = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Elements")); } }
        public List<AssetCapture> AssetCollection { get { return _assetCollection = _assetCollection ?? new List<AssetCapture>(); } set { _assetCollection = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AssetCollection")); } }
        public List<Regions> RegionsCollection { get { return this._regionsCollection = this._regionsCollection ?? new List<Regions>(); } set { this._regionsCollection = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RegionsCollection")); } }
        public List<Retailers> RetailersCollection { get { return this._retailersCollection = this._retailersCollection ?? new List<Retailers>(); } set { this._retailersCollection = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RetailersCollection")); } }
        public List<Stores> StoresCollection { get { return this._storesCollection = this._storesCollection ?? new List<Stores>(); } set { this._storesCollection = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StoresCollection")); } }
        /// <summary>
        /// A null selection means FilterList does not filter on that field.
        /// </summary>
        public AssetCapture SelectedAsset { get { return _selectedAsset; } set { this._selectedAsset = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedAsset")); } }
        public Retailers SelectedRetailer { get { return _selectedRetailer; } set { this._selectedRetailer = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedRetailer")); } }
        public Regions SelectedRegion { get { return _selectedRegion; } set { this._selectedRegion = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedRegion")); } }
        public Stores SelectedStore { get { return _selectedStore; } set { this._selectedStore = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedStore")); } }
        public int AssetIndex { get { return _assetIndex; } set { this._assetIndex = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AssetIndex")); } }
        public int RetailerIndex { get { return _retailerIndex; } set { this._retailerIndex = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RetailerIndex")); } }
        public int RegionIndex { get { return _regionIndex; } set { this._regionIndex = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RegionIndex")); } }
        public int StoreIndex { get { return _storeIndex; } set { this._storeIndex = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StoreIndex")); } }

        public Command FilterList
        {
            get
            {
                // A new Command is built each time the property is read.
                return new Command(() =>
                {
                    // Each filter starts from the full list, so the filters combine. For example,
                    // from 10 wrappers an asset selection matching 4 and a retailer selection
                    // matching 2 of those leaves 2.
                    var elements = Buff;
                    if (this.SelectedAsset != null)
                        elements = elements.FindAll(e => e.capturedAsset.assetelementid == this.SelectedAsset.assetelementid);
                    // Retailer and region match by id, so only captures of the exact record kept
                    // in the picker list pass, while store matches by name and keeps every store
                    // that shares that name.
                    if (this.SelectedRetailer != null)
                        elements = elements.FindAll(e => e.retailer.id == this.SelectedRetailer.id);
                    if (this.SelectedRegion != null)
                        elements = elements.FindAll(e => e.region.id == this.SelectedRegion.id);
                    if (this.SelectedStore != null)
                        elements = elements.FindAll(e => e.store.name == this.SelectedStore.name);
                    // With no selection, Wrapper is left as it is, which after an earlier run is
                    // that run's filtered list rather than the full one.
                    if (this.SelectedAsset != null ||
                        this.SelectedRetailer != null ||
                        this.SelectedRegion != null ||
                        this.SelectedStore != null)
                        this.Wrapper = elements;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Wrapper"));
                    // Subscribers to "UpdateWrapper" receive the list whether or not it changed.
                    Xamarin.Forms.MessagingCenter.Send<Filter, List<AssetWrapper>>(this, "UpdateWrapper", this.Wrapper);
                    // The pop runs without animation and is not awaited.
                    Navigation.PopAsync(false);
                });
            }
        }

        public Command ClearPickers
        {
            get
            {
                // Only the indexes are reset; the Selected properties change only through their
                // own setters, so FilterList keeps using any earlier selection until those setters
                // run.
                return new Command((sender) =>
                {
                    this.AssetIndex = -1;
                    this.RetailerIndex = -1;
                    this.RegionIndex = -1;
                    this.StoreIndex = -1;
                });
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
