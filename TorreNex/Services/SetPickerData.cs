/*
 * Fills observable picker collections for retailers, regions, stores and several element lists
 * from DBMethods queries, and returns the entry that matches a selected id. Most methods clear the
 * caller's collection and refill it in place, so any view bound to that same instance sees the new
 * contents. The retailer, region and store methods pick their query from whichever selections are
 * present, and pass the type argument T on to the generic DBMethods calls. When T is
 * ElementReconUniverse, the lookup methods use unscoped "all" queries instead of project-scoped
 * ones. The Set* methods derive one picker's value from another picker's current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorreNex.Models;
using System.Collections.ObjectModel;

namespace TorreNex.Services
{
    /// <summary>
    /// Stateless holder of static helpers; every result lives in the collections the caller passes
    /// in.
    /// </summary>
    public class SetPickerData
    {
        /// <summary>
        /// Populates retailers pickers based on selection of regions or stores
        /// </summary>
        /// <param name="retailersCollection"></param>
        /// <param name="selectedRetailerId"></param>
        /// <param name="projectId"></param>
        /// <param name="selectedRegionId"></param>
        /// <param name="selectedStoreId"></param>
        public static void PopulateRetailers<T>(ObservableCollection<Models.Retailers> retailersCollection, int selectedRetailerId, int projectId, int? selectedRegionId = null, int? selectedStoreId = null)
        {
            List<Retailers> retailers = new List<Retailers>();
            // A store selection wins over a region selection, so if both are given only the
            // store's retailers are loaded and the region is ignored.
            if(selectedStoreId != null)
            {
                retailers = DBMethods.GetStoreRetailers((int)selectedStoreId);
            }
            else if (selectedRegionId != null)
            {
                retailers = DBMethods.GetRegionRetailers((int)selectedRegionId);
            }
            else
            {
                // With neither a store nor a region selected, the list falls back to every
                // retailer for the project, as resolved through T.
                retailers = DBMethods.GetRetailers<T>(projectId);
            }

            retailersCollection.Clear();
            foreach (var retailer in retailers)
            {
                // Contains relies on the equality of Models.Retailers, which is reference equality
                // unless that type overrides Equals, so duplicate rows may not be filtered the way
                // the id-based checks in the store and region methods are.
                if (!retailersCollection.Contains(retailer))
                {
                    retailersCollection.Add(retailer);
                }
            }
        }
        /// <summary>
        /// Populates retailer based on selection of store
        /// </summary>
        /// <param name="selectedStore"></param>
        /// <param name="retailers"></param>
        /// <returns></returns>
        public static Models.Retailers SetRetailerStore<T>(Models.Stores selectedStore, ObservableCollection<Models.Retailers> retailers)
        {
            // Returns null when the store's retailerid is not in the collection, for example when
            // the retailer picker has not been populated yet.
            return retailers.Where(x => x.id == selectedStore.retailerid).FirstOrDefault();
        }
        /// <summary>
        /// Populates region based on selection of store
        /// Region picker can only be populated with store selections
        /// </summary>
        /// <param name="selectedStore"></param>
        /// <returns></returns>
        public static Models.Regions SetRegionStore<T>(Models.Stores selectedStore)
        {
            // Only the first region linked to the store is used, and First throws
            // InvalidOperationException if the store has no region.
            return DBMethods.GetStoreRegions(selectedStore.id).First();
        }
        /// <summary>
        /// Populates retailer base on selection of Region rowids
        /// </summary>
        /// <param name="selectedRegion"></param>
        /// <param name="retailers"></param>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public static Models.Retailers SetRetailerRegion<T>(Models.Regions selectedRegion, ObservableCollection<Models.Retailers> retailers, int projectId)
        {
            List<Models.Stores> stores = DBMethods.GetRegionStores<T>(selectedRegion.id, projectId);
            // The retailer is taken from the first store found in the region for this project.
            // This throws if the region has no stores in the project, or if that store's retailer
            // is missing from the collection.
            return retailers.Where(x => x.id == stores.First().retailerid).First();
        }
        /// <summary>
        /// Repopulates store pickers based on selection of retailer
        /// </summary>
        /// <param name="storesCollection"></param>
        /// <param name="selectedRetailerId"></param>
        public static void PopulateStores<T>(ObservableCollection<Models.Stores> storesCollection, int selectedRetailerId)
        {
            List<Models.Stores> stores = new List<Models.Stores>();
            // The empty list created above is discarded and replaced by the query result.
            stores = DBMethods.GetFilteredStores(selectedRetailerId);

            //Set Collections
            storesCollection.Clear();

            foreach (var store in stores)
            {
                // Stores are de-duplicated by id, so a store returned twice by the query appears
                // only once in the picker.
                if (storesCollection.FirstOrDefault(x => x.id == store.id) == null)
                {
                    storesCollection.Add(store);
                }
            }
        }
        /// <summary>
        /// Overload that narrows the stores to a retailer within one region; it otherwise behaves
        /// the same as the retailer-only version.
        /// </summary>
        public static void PopulateStores<T>(ObservableCollection<Models.Stores> storesCollection, int selectedRetailerId, int selectedRegionId)
        {
            List<Models.Stores> stores = new List<Models.Stores>();
            stores = DBMethods.GetFilteredStores(selectedRetailerId, selectedRegionId);

            //Set Collections
            storesCollection.Clear();

            foreach (var store in stores)
            {
                if (storesCollection.FirstOrDefault(x => x.id == store.id) == null)
                {
                    storesCollection.Add(store);
                }
            }
        }
        /// <summary>
        /// Repopulates regions collection with regions based on selected retailer
        /// </summary>
        /// <param name="regionsCollection"></param>
        /// <param name="selectedRetailerId"></param>
        /// <param name="projectId"></param>
        public static void PopulateRegions<T>(ObservableCollection<Models.Regions> regionsCollection, int selectedRetailerId, int projectId = 0)
        {
            List<Models.Regions> regions = new List<Models.Regions>();
            // projectId defaults to 0 and is passed to the query unchanged.
            regions = DBMethods.GetRetailerRegions<T>(selectedRetailerId, projectId);

            //Set Collections
            regionsCollection.Clear();

            foreach (var region in regions)
            {
                if (regionsCollection.FirstOrDefault(x => x.id == region.id) == null)
                {
                    regionsCollection.Add(region);
                }
            }
        }
        /// <summary>
        /// Always returns a non-null value: the retailer whose id matches selectedRetailerId, or a
        /// new empty Retailers if none matches. Unlike PopulateRetailers, rows are added without
        /// any duplicate check.
        /// </summary>
        public static Models.Retailers Retailers<T>(ObservableCollection<Models.Retailers> retailersCollection, int selectedRetailerId, int projectId)
        {
            List<Models.Retailers> retailers;

            // For ElementReconUniverse every retailer is listed, whatever the project.
            if (typeof(T) == typeof(Models.ElementReconUniverse))
                retailers = DBMethods.GetAllRetailers();
            else
                retailers = DBMethods.GetRetailers<T>(projectId);

            retailersCollection.Clear();
            foreach (var retailer in retailers)
            {
                retailersCollection.Add(retailer);
            }
            return retailersCollection.FirstOrDefault(l => l.id == selectedRetailerId) ?? new Models.Retailers();
        }
        public static Models.Regions Regions<T>(ObservableCollection<Models.Regions> regionsCollection, int selectedRegionId, int projectId, int? selectedRetailerId = null)
        {
            // The collection is loaded only while it is empty. On a second call with a different
            // selectedRetailerId, the old list is kept and the selection is looked up in it.
            if (regionsCollection.Count == 0)
            {
                List<Models.Regions> regions;
                // A retailer id of 0 is treated the same as no retailer selected.
                if (selectedRetailerId != null && selectedRetailerId != 0)
                    regions = DBMethods.GetRetailerRegions<T>((int)selectedRetailerId, projectId);
                else if (typeof(T) == typeof(Models.ElementReconUniverse))
                    regions = DBMethods.GetAllRegions();
                else
                    regions = DBMethods.GetRegions<T>(projectId);

                regionsCollection.Clear();
                foreach (var item in regions)
                {
                    // Regions are de-duplicated by name, not id. If two regions share a name, only
                    // the first is kept, and selecting the second one's id returns a new empty
                    // Regions.
                    if (regionsCollection.Where(x => x.name == item.name).FirstOrDefault() == null)
                        regionsCollection.Add(item);
                }
            }
            return regionsCollection.FirstOrDefault(l => l.id == selectedRegionId) ?? new Models.Regions();
        }
        public static Models.Stores Stores<T>(ObservableCollection<Models.Stores> storesCollection, int selectedRetailerId, int selectedRegionId, int selectedStoreId, int projectId)
        {
            storesCollection.Clear();
            List<Models.Stores> stores;
            // Both ids must be positive to filter the stores. For example, retailer 5 with region
            // 0 loads every store for the project, not only retailer 5's.
            if (selectedRegionId > 0 && selectedRetailerId > 0)
                stores = DBMethods.GetRegionRetailerStores<T>(selectedRetailerId, selectedRegionId, projectId);
            else if (typeof(T) == typeof(Models.ElementReconUniverse))
                stores = DBMethods.GetAllStores();
            else
                stores = DBMethods.GetStores<T>(projectId);
            storesCollection.Clear();
            foreach (var store in stores)
            {
                storesCollection.Add(store);
            }
            // If no store matches selectedStoreId, a new empty Stores is returned instead of null.
            return storesCollection.FirstOrDefault(c => c.id == selectedStoreId) ?? new Models.Stores();
        }
        public static Models.AssetElement AssetElements(ObservableCollection<Models.AssetElement> assetElementsCollection, int assetProjectId, int selectedAssetElementId)
        {
            // Same load-and-select pattern as the methods above: the elements for the asset
            // project replace the collection's contents, and the matching element or a new empty
            // AssetElement is returned.
            List<Models.AssetElement> assetElements = DBMethods.GetAssetElements(assetProjectId);
            assetElementsCollection.Clear();
            foreach (var item in assetElements)
            {
                assetElementsCollection.Add(item);
            }
            return assetElementsCollection.FirstOrDefault(u => u.id == selectedAssetElementId) ?? new Models.AssetElement();
        }
        public static Models.CampaignCapture ElementReconElements(ObservableCollection<Models.CampaignCapture> reconElementsCollection, int elementProjectId, int selectedReconElementId)
        {
            List<Models.CampaignCapture> reconElements = DBMethods.GetElementReconElements(elementProjectId);
            reconElementsCollection.Clear();
            foreach (var item in reconElements)
            {
                reconElementsCollection.Add(item);
            }
            // The selection is matched on campaignelementid, not on the capture's own id.
            return reconElementsCollection.FirstOrDefault(u => u.campaignelementid == selectedReconElementId) ?? new Models.CampaignCapture();
        }
        public static Models.CampaignElement CampaignElements(ObservableCollection<Models.CampaignElement> campaignElementsCollection, int campaignId, int selectedCampaignElementId)
        {
            // The campaign's elements replace the collection's contents; a selected id with no
            // match yields a new empty CampaignElement.
            List<Models.CampaignElement> campaignElements = DBMethods.GetCampaignElements(campaignId);
            campaignElementsCollection.Clear();
            foreach (var item in campaignElements)
            {
                campaignElementsCollection.Add(item);
            }
            return campaignElementsCollection.FirstOrDefault(u => u.id == selectedCampaignElementId) ?? new Models.CampaignElement();
        }
        public static Models.SKUElement SKUElements(ObservableCollection<Models.SKUElement> skuElementsCollection, int npdId, int selectedSKUElementId)
        {
            // SKU elements are loaded per npdId, and a new empty SKUElement is returned when
            // selectedSKUElementId is not found.
            List<Models.SKUElement> skuElements = DBMethods.GetSKUElements(npdId);
            skuElementsCollection.Clear();
            foreach (var item in skuElements)
            {
                skuElementsCollection.Add(item);
            }
            return skuElementsCollection.FirstOrDefault(u => u.id == selectedSKUElementId) ?? new Models.SKUElement();
        }
    }
}
