/*
 * Reads and writes the app's local SQLite store of users, cache, sync markers, the store hierarchy
 * (retailers, regions, stores), projects and their captures, as static helpers over
 * SqliteDB.UserDBConnection. Most methods take a connection from that property in a using block,
 * so it is disposed when the method returns. Many queries branch on a universe type
 * (AssetUniverse, CampaignUniverse, ElementReconUniverse, NPDUniverse), whose rows link stores,
 * retailers and regions to a project id held in assetid, campaignid or productid. Hierarchy
 * lookups filtered by project go through the nested UniverseQueryBuilder, which turns the chosen
 * universe table and key columns into a parameterised join. Captures are written by InsertCapture
 * together with a PictureCaptures row, and both are marked NotSynced so a later pass can select
 * them by status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorreNex.LocalDB;
using TorreNex.Models;
using SQLite;
using TorreNex.Services.RestResponse;
using System.Threading.Tasks;

namespace TorreNex.Services
{
    /// <summary>
    /// Holds no per-call state; the only field is the retention period read by DeleteStaleAssets,
    /// so methods can be called in any order.
    /// </summary>
    public static class DBMethods
    {
        /// <summary>
        /// Returns a list that always holds exactly one entry, the retailer of the given store. A
        /// storeId with no Stores row fails when store.retailerid is read, and a missing retailer
        /// row leaves a null entry.
        /// </summary>
        public static List<Retailers> GetStoreRetailers(int storeId)
        {
            List<Retailers> storeRetailers = new List<Retailers>();
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                Stores store = conn.Find<Stores>(x => x.id == storeId);
                storeRetailers.Add(conn.Find<Retailers>(x => x.id == store.retailerid));
            }

            return storeRetailers;
        }

        /// <summary>
        /// Gets the store's regions.
        /// </summary>
        /// <returns>The store regions.</returns>
        /// <param name="storeId">Store identifier.</param>
        public static List<Regions> GetStoreRegions(int storeId)
        {
            List<Regions> storeRegions = new List<Regions>();
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                Stores store = conn.Find<Stores>(x => x.id == storeId);
                // The store must exist, since its regionid is read directly; a region id with no
                // Regions row adds null to the list.
                Regions region = conn.Find<Regions>(x => x.id == store.regionid);
                storeRegions.Add(region);
            }

            return storeRegions;
        }

        /// <summary>
        /// Save user in the database.
        /// </summary>
        /// <param name="user">User.</param>
        public static void SaveUser(Users user)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Dropping and recreating the table leaves this user as its only row and rebuilds
                // the table from the current Users mapping, so the following InsertOrReplace
                // always writes into an empty table.
                conn.DropTable<Users>();
                conn.CreateTable<Users>();
                conn.InsertOrReplace(user);
            }
        }

        /// <summary>
        /// Gets the recent user.
        /// </summary>
        /// <returns>The user.</returns>
        public static Users RecentUser()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Returns the first Users row read, or null when the table is empty; SaveUser and
                // SetUser both keep the table down to one row.
                return conn.Table<Users>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Walks every store in the region and looks up its retailer, so the list is built in store
        /// order.
        /// </summary>
        public static List<Retailers> GetRegionRetailers(int regionId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                var stores = conn.Table<Stores>().Where(s => s.regionid == regionId);
                List<Retailers> retailers = new List<Retailers>();
                foreach (Stores store in stores)
                {
                    // List.Remove compares with Retailers.Equals, so when that makes a fresh
                    // lookup equal to an entry already listed, the entry is moved to the end
                    // rather than doubled; otherwise each store in the region adds its own entry.
                    retailers.Remove(conn.Table<Retailers>().FirstOrDefault(r => r.id == store.retailerid));
                    retailers.Add(conn.Table<Retailers>().FirstOrDefault(r => r.id == store.retailerid));
                }
                return retailers;
            }
        }

        /// <summary>
        /// Mirror of GetRegionRetailers: for each store of the retailer, looks up its region and
        /// applies the same Remove-then-Add step, using Regions.Equals.
        /// </summary>
        public static List<Regions> GetRetailerRegions(int retailerId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                var stores = conn.Table<Stores>().Where(s => s.retailerid == retailerId);
                List<Regions> regions = new List<Regions>();
                foreach (Stores store in stores)
                {
                    regions.Remove(conn.Table<Regions>().FirstOrDefault(r => r.id == store.regionid));
                    regions.Add(conn.Table<Regions>().FirstOrDefault(r => r.id == store.regionid));
                }
                return regions;
            }
        }

        /// <summary>
        /// Collects the regions that hold stores in the given project's universe for one retailer.
        /// T selects which universe table and project column are read; a T outside the four
        /// universe types returns an empty list.
        /// </summary>
        public static List<Regions> GetRetailerRegions<T>(int retailerId, int projectid = 0)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                List<Regions> regions = new List<Regions>();
                if (typeof(T) == typeof(CampaignUniverse))
                {
                    foreach (CampaignUniverse campaign in conn.Table<CampaignUniverse>().Where(x => x.retailerid == retailerId && x.campaignid == projectid).ToList())
                    {
                        // First throws when a universe row points at a storeid with no Stores row,
                        // so every universe row must refer to an existing store.
                        var store = conn.Table<Stores>().Where(s => s.id == campaign.storeid).First();
                        var regionId = store.regionid;
                        var _currentRegion = conn.Table<Regions>().FirstOrDefault(r => r.id == regionId);
                        // Contains uses Regions.Equals, so whether two lookups of the same region
                        // id count as one depends on how Regions defines equality.
                        if (!regions.Contains(_currentRegion))
                            regions.Add(conn.Table<Regions>().FirstOrDefault(r => r.id == regionId));
                    }
                }
                else if (typeof(T) == typeof(AssetUniverse))
                {
                    foreach (AssetUniverse campaign in conn.Table<AssetUniverse>().Where(x => x.retailerid == retailerId && x.assetid == projectid).ToList())
                    {
                        var store = conn.Table<Stores>().Where(s => s.id == campaign.storeid).First();
                        var regionId = store.regionid;
                        var _currentRegion = conn.Table<Regions>().FirstOrDefault(r => r.id == regionId);
                        if (!regions.Contains(_currentRegion))
                            regions.Add(conn.Table<Regions>().FirstOrDefault(r => r.id == regionId));
                    }
                }
                else if (typeof(T) == typeof(ElementReconUniverse))
                {
                    // This branch ignores projectid and reads the Stores table directly, so it
                    // returns the regions of every store of the retailer, whatever project is
                    // asked for.
                    foreach (Stores store in conn.Table<Stores>().Where(x => x.retailerid == retailerId).ToList())
                    {
                        var _currentRegion = conn.Table<Regions>().FirstOrDefault(r => r.id == store.regionid);
                        if (!regions.Contains(_currentRegion))
                            regions.Add(conn.Table<Regions>().FirstOrDefault(r => r.id == store.regionid));
                    }
                }
                else if (typeof(T) == typeof(NPDUniverse))
                {
                    foreach (NPDUniverse campaign in conn.Table<NPDUniverse>().Where(x => x.retailerid == retailerId && x.productid == projectid).ToList())
                    {
                        var store = conn.Table<Stores>().Where(s => s.id == campaign.storeid).First();
                        var regionId = store.regionid;
                        var _currentRegion = conn.Table<Regions>().FirstOrDefault(r => r.id == regionId);
                        if (!regions.Contains(_currentRegion))
                            regions.Add(conn.Table<Regions>().FirstOrDefault(r => r.id == regionId));
                    }
                }

                return regions;
            }
        }

        public static List<Stores> GetRetailerStores(int retailerId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Stores>().Where(s => s.retailerid == retailerId).ToList();
            }
        }

        /// <summary>
        /// Lists the stores of one retailer and region that belong to the given project's universe,
        /// with T choosing the universe table; the region filter uses the universe row's regionid,
        /// not the store's.
        /// </summary>
        public static List<Stores> GetRegionRetailerStores<T>(int retailerId, int regionId, int projectid = 0)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                var stores = new List<Stores>();
                if (typeof(T) == typeof(CampaignUniverse))
                {
                    foreach (CampaignUniverse campaign in conn.Table<CampaignUniverse>().Where(x => x.retailerid == retailerId && x.regionid == regionId && x.campaignid == projectid).ToList())
                    {
                        // The store is looked up once for the Contains check and again for the
                        // Add, so a missing store throws here before anything is added.
                        var store = conn.Table<Stores>().Where(s => s.id == campaign.storeid).First();
                        if (!stores.Contains(store))
                            stores.Add(conn.Table<Stores>().Where(s => s.id == campaign.storeid).First());
                    }
                }
                else if (typeof(T) == typeof(AssetUniverse))
                {
                    foreach (AssetUniverse campaign in conn.Table<AssetUniverse>().Where(x => x.retailerid == retailerId && x.regionid == regionId && x.assetid == projectid).ToList())
                    {
                        var store = conn.Table<Stores>().Where(s => s.id == campaign.storeid).First();
                        if (!stores.Contains(store))
                            stores.Add(conn.Table<Stores>().Where(s => s.id == campaign.storeid).First());
                    }
                }
                else if (typeof(T) == typeof(ElementReconUniverse))
                {
                    // Reads Stores directly, ignoring projectid, and adds each match without the
                    // Contains check the other branches use.
                    foreach (Stores store in conn.Table<Stores>().Where(x => x.retailerid == retailerId && x.regionid == regionId).ToList())
                        stores.Add(store);
                }
                else if (typeof(T) == typeof(NPDUniverse))
                {
                    foreach (NPDUniverse campaign in conn.Table<NPDUniverse>().Where(x => x.retailerid == retailerId && x.regionid == regionId && x.productid == projectid).ToList())
                    {
                        var store = conn.Table<Stores>().Where(s => s.id == campaign.storeid).First();
                        if (!stores.Contains(store))
                            stores.Add(conn.Table<Stores>().Where(s => s.id == campaign.storeid).First());
                    }
                }

                return stores;
            }
        }

        /// <summary>
        /// Returns stores that appear in the universe of the given project and region. Store ids
        /// are gathered from the universe rows first, then a single query over Stores keeps rows
        /// whose id is in that list.
        /// </summary>
        public static List<Stores> GetRegionStores<T>(int regionId, int projectId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                if (typeof(T) == typeof(CampaignUniverse))
                {
                    var campaigns = conn.Table<CampaignUniverse>().Where(x => x.campaignid == projectId && x.regionid == regionId).ToList();
                    var ids = campaigns.Select(x => x.storeid).ToList();
                    // Because the filter runs over Stores, each store appears once even if several
                    // universe rows name it; an empty id list gives an empty result.
                    return conn.Table<Stores>().Where(x => ids.Contains(x.id)).ToList();
                }
                else if (typeof(T) == typeof(AssetUniverse))
                {
                    var campaigns = conn.Table<AssetUniverse>().Where(x => x.assetid == projectId && x.regionid == regionId).ToList();
                    var ids = campaigns.Select(x => x.storeid).ToList();
                    return conn.Table<Stores>().Where(x => ids.Contains(x.id)).ToList();
                }
                else if (typeof(T) == typeof(NPDUniverse))
                {
                    var campaigns = conn.Table<NPDUniverse>().Where(x => x.productid == projectId && x.regionid == regionId).ToList();
                    var ids = campaigns.Select(x => x.storeid).ToList();
                    return conn.Table<Stores>().Where(x => ids.Contains(x.id)).ToList();
                }
                else if (typeof(T) == typeof(ElementReconUniverse))
                {
                    // Element recon universe rows are filtered by region only, so projectId has no
                    // effect for this type.
                    var campaigns = conn.Table<ElementReconUniverse>().Where(x => x.regionid == regionId).ToList();
                    var ids = campaigns.Select(x => x.storeid).ToList();
                    return conn.Table<Stores>().Where(x => ids.Contains(x.id)).ToList();
                }
            }

            // Reached only when T is none of the four universe types; the using block has already
            // disposed the connection.
            return new List<Stores>();
        }

        /// <summary>
        /// Same query as GetRetailerStores: every store of the retailer, unordered and not limited
        /// to any project.
        /// </summary>
        public static List<Stores> GetFilteredStores(int retailerId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Stores>().Where(s => s.retailerid == retailerId).ToList();
            }
        }

        /// <summary>
        /// Narrows GetFilteredStores to stores that carry both the retailer id and the region id.
        /// </summary>
        public static List<Stores> GetFilteredStores(int retailerId,int regionId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Stores>().Where(s => s.retailerid == retailerId && s.regionid == regionId).ToList();
            }
        }


        /// <summary>
        /// Insert a list into the DB
        /// If there are any items with a matching key, they're replaced
        /// </summary>
        /// <returns>true if the insert was succesful false if not</returns>
        /// <param name="list">List.</param>
        /// <typeparam name="T">Type of the list</typeparam>
        public static bool InsertAll<T>(IEnumerable<T> list) where T : new()
        {
            // A null list is reported as a failure instead of throwing.
            if (list == null)
                return false;

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // An empty table takes the bulk path, where any exception from InsertAll is caught
                // and returned as false. For example, loading 500 rows into an empty Stores table
                // is one call instead of 500.
                if (conn.Table<T>().Count() == 0)
                {
                    try
                    {
                        conn.InsertAll(list);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }

                // On a table that already has rows, each item is written with InsertOrReplace, so
                // rows whose primary key matches are overwritten and the rest are added.
                // Exceptions here are not caught and reach the caller. Example: 10 rows present
                // and a list of 3, two of them with keys already in use, leaves 11 rows.
                foreach (T item in list)
                    conn.InsertOrReplace(item);

                return true;
            }
        }

        /// <summary>
        /// Select the entire contents of the specified table
        /// </summary>
        /// <returns>The contents of the specified table</returns>
        /// <typeparam name="T">Name of the type to retrieve</typeparam>
        public static List<T> SelectAll<T>() where T : new()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<T>().ToList();
            }
        }

        /// <summary>
        /// Counts the rows of the specified table
        /// </summary>
        /// <returns>The number of rows in the specified table</returns>
        /// <typeparam name="T">Name of the type to count</typeparam>
        public static int CountAll<T>() where T : new()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<T>().Count();
            }
        }

        /// <summary>
        /// Counts all sync downs
        /// </summary>
        /// <returns></returns>
        public static int CountDownsyncsInitial(bool inital = true)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Counts LastSyncDown rows whose hasInitial equals the argument; with the default
                // true it counts tables marked as having had their initial download.
                return conn.Table<LastSyncDown>().Count(c => c.hasInitial == inital);
            }
        }

        /// <summary>
        /// Deletes a single item in the database
        /// </summary>
        /// <param name="item">Item to be deleted</param>
        public static int DeleteSingle<T>(T item)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Returns the number of rows removed, 0 when no row has the item's primary key.
                return conn.Delete(item);
            }
        }
            
        /// <summary>
        /// Clears the given user table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool ClearUserTable<T>()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // True only when at least one row was removed, so clearing an already empty table
                // reports false.
                return conn.DeleteAll<T>() > 0;
            }
        }

        /// <summary>
        /// Clears a passed table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool ClearTable<T>()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // DeleteAll returns a row count, which is never negative, so this returns true
                // whenever the delete completes without throwing, even on an empty table.
                return conn.DeleteAll<T>() >= 0;
            }
        }

        /// <summary>
        /// Insert a single item into the database
        /// If the item already exists, it is replaced
        /// </summary>
        /// <param name="item">Item to be inserted</param>
        /// <typeparam name="T">Any type object that has been modeled</typeparam>
        public static T InsertSingle<T>(T item)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Any affected-row count other than 1 raises an exception, so callers get either
                // the stored item back or an exception, never a silent failure.
                if (conn.InsertOrReplace(item) != 1)
                    throw new Exception("Insert failed for item");
                return item;
            }
        }

        /// <summary>
        /// Update a single object in a table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        public static T UpdateSingle<T>(T item)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Update matches on the primary key; if no row has it the count is 0 and this
                // throws, so the item must already be in the table.
                if (conn.Update(item) != 1)
                    throw new Exception("Update failed for item");
                return item;
            }
        }

        /// <summary>
        /// Inserts a capture based on the capture type and creates its picture
        /// </summary>
        /// <typeparam name="T">Capture Type</typeparam>
        /// <param name="item">Object to be captured</param>
        /// <returns>The object updated with sqlite id</returns>
        public static T InsertCapture<T>(T item, bool ignoreDuplicate = false) where T : class, ISync
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Every capture written here starts as NotSynced, whatever status the caller set,
                // so it is picked up by status-based queries such as GetElementsWithStatus.
                item.status = SyncResultCode.NotSynced;

                int result = 0;

                // A zero key is turned into null before inserting, so the capture is written as a
                // new row instead of being matched against key 0.
                if (item.sqliteid == 0)
                    item.sqliteid = null;

                // Asset captures always go through plain Insert after removing the first earlier
                // row with the same qrcode and assetid, unless ignoreDuplicate is set. Other
                // capture types use plain Insert when ignoreDuplicate is true and InsertOrReplace
                // otherwise.
                if (item.GetType() == typeof(AssetCapture))
                {
                    var capture = item as AssetCapture;
                    var duplicates = conn.Table<AssetCapture>().Where(c => c.qrcode == capture.qrcode && c.assetid == capture.assetid).FirstOrDefault();
                    if (!ignoreDuplicate && duplicates != null)
                        conn.Delete(duplicates);
                    result = conn.Insert(item);
                }
                else
                    result = ignoreDuplicate ? conn.Insert(item) : conn.InsertOrReplace(item);

                // Insert and InsertOrReplace both report 1 for a single written row; anything else
                // aborts before a picture row is created.
                if (result != 1)
                    throw new Exception("Insert/Update failed for item");

                // A picture row is keyed by the capture's sqliteid plus the type name of T,
                // because the same sqliteid can appear in several capture tables.
                var picture = conn.Table<PictureCaptures>().
                    FirstOrDefault(p => p.sqliteid == item.sqliteid && p.type == typeof(T).Name);

                // Picture bytes and path are copied only when a new picture row is created; an
                // existing row keeps its stored picture and only its status and category are
                // refreshed below.
                if (picture == null)
                {
                    picture = new PictureCaptures();
                    picture.picture = item.picture;
                    picture.picturepath = item.picturepath;
                    picture.sqliteid = item.sqliteid;
                    picture.type = typeof(T).Name;
                }

                // The picture is reset to NotSynced together with its capture, even when the
                // picture row already existed.
                picture.status = SyncResultCode.NotSynced;

                // Category and categoryId record which project the picture belongs to; they are
                // chosen by the item's runtime type, while the type key above comes from T.
                if (item.GetType() == typeof(AssetCapture))
                {
                    var capture = item as AssetCapture;
                    picture.category = "assetid";
                    picture.categoryId = capture.assetid;
                }
                else if (item.GetType() == typeof(CampaignCapture))
                {
                    var capture = item as CampaignCapture;
                    picture.category = "campaignid";
                    picture.categoryId = capture.campaignid;
                }
                else if (item.GetType() == typeof(SKUCapture))
                {
                    var capture = item as SKUCapture;
                    picture.category = "productid";
                    picture.categoryId = capture.productid;
                }
                else if (item.GetType() == typeof(ElementReconCapture))
                {
                    var capture = item as ElementReconCapture;
                    picture.category = "elementreconid";
                    // Element recon pictures are tagged with the category name elementreconid but
                    // take their id from the capture's campaignid.
                    picture.categoryId = capture.campaignid;
                }

                // Like the capture insert, any count other than 1 throws; the capture row is
                // already written at this point.
                if (conn.InsertOrReplace(picture) != 1)
                    throw new Exception("Insert/Update failed for item");

                return item;
            }
        }

        /// <summary>
        /// Gets the current cache
        /// </summary>
        /// <returns>The cache.</returns>
        public static CacheModel GetCache()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Returns the stored cache row or, when none exists, a new CacheModel that is not
                // saved.
                return conn.Table<CacheModel>().FirstOrDefault() ?? new CacheModel();
            }
        }

        /// <summary>
        /// Saves a cache to the database
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static CacheModel SetCache(CacheModel model)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Forcing id to 1 keeps the cache to a single row: each save replaces the previous
                // one instead of adding another.
                model.id = 1;
                conn.InsertOrReplace(model);
                return model;
            }
        }

        /// <summary>
        /// Clears the entire cache
        /// </summary>
        public static void ClearCache()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // After this, GetCache returns a fresh, unsaved CacheModel until SetCache is
                // called again.
                conn.DeleteAll<CacheModel>();
            }
        }

        /// <summary>
        /// Refreshs the cache to the closest store found on the hierarchy
        /// </summary>
        public static async Task<bool> RefreshCache(Type _universe, int projectId)
        {
            // Reads the current position from the shared GPSLocation instance; both coordinates
            // are needed before any request is made.
            double lat = GPSLocation.Instance.Lat;
            double lng = GPSLocation.Instance.Lng;

            // A coordinate equal to -1 returns false without contacting the server and leaves the
            // cache untouched.
            if (lat == -1 || lng == -1)
            {
                return false;
            }
            else
            {
                // Asks the server for the closest store within the given universe type and
                // project; the cache is only updated after this await completes.
                var store = await Client.GetClient.GetClosestStoreM(lat, lng, _universe, projectId);
                if (store != null)
                {
                    // A returned store with an id of 0 or less changes nothing, while a null
                    // result clears the cache; in both cases the method still returns true.
                    if (store.id > 0)
                    {
                        SetCache(new CacheModel{id = 1, regionid = store.regionid, retailerid = store.retailerid, storeid = store.id});
                    }
                }
                else
                {
                    ClearCache();
                }
            }

            return true;
        }


        /// <summary>
        /// Gets the stores by location coordinates.
        /// </summary>
        /// <returns>The stores by location.</returns>
        /// <param name="lat">Lat.</param>
        /// <param name="lng">Lng.</param>
        public static List<Stores> GetStoresByLocation<T>(int projectId, double lat, double lng) where T : new ()
        {
            // Only the four universe types are accepted; anything else throws before a connection
            // is taken.
            if (typeof(T) != typeof(AssetUniverse) && typeof(T) != typeof(CampaignUniverse) && typeof(T) != typeof(ElementReconUniverse) && typeof(T) != typeof(NPDUniverse))
                throw new ArgumentException("Wrong argument for project type");

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
            	List<Stores> results = new List<Stores>();

                // Builds a square of 0.01 degrees on each side of the position. For lat 10.5 and
                // lng 20.25 the bounds are about 10.49 to 10.51 and 20.24 to 20.26. The values are
                // turned into strings with the current culture, which is why the query text is
                // post-processed below.
                string latitude1 = (lat - 0.01).ToString();
                string latitude2 = (lat + 0.01).ToString();
                string longitude1 = (lng - 0.01).ToString();
                string longitude2 = (lng + 0.01).ToString();

                if (typeof(T) == typeof(AssetUniverse))
                {
                    var query = string.Format("SELECT s.* FROM Stores s INNER JOIN {0} a ON s.id = a.storeid WHERE a.assetid = {1} AND s.gpslat >= {2} AND s.gpslat <= {3} AND s.gpslng >= {4} AND s.gpslng <= {5}", typeof(T).Name, projectId, latitude1, latitude2, longitude1, longitude2);
                    //replace the commas with periods if the decimal separator is comma
                    query = query.Replace(',', '.');
                    results = conn.Query<Stores>(query);
                }
                else if (typeof(T) == typeof(CampaignUniverse))
                {
                    var query = string.Format("SELECT s.* FROM Stores s INNER JOIN {0} c ON s.id = c.storeid WHERE c.campaignid = {1} AND s.gpslat >= {2} AND s.gpslat <= {3} AND s.gpslng >= {4} AND s.gpslng <= {5}", typeof(T).Name, projectId, latitude1, latitude2, longitude1, longitude2);
                    //replace the commas with periods if the decimal separator is comma
                    query = query.Replace(',', '.');
                    results = conn.Query<Stores>(query);
                }
                else if (typeof(T) == typeof(ElementReconUniverse))
                {
                    // Element recon uses no universe join and no project filter, so it returns
                    // every store inside the box.
                    var query = string.Format("SELECT s.* FROM Stores s WHERE s.gpslat >= {0} AND s.gpslat <= {1} AND s.gpslng >= {2} AND s.gpslng <= {3}", latitude1, latitude2, longitude1, longitude2);
                    //replace the commas with periods if the decimal separator is comma
                    query = query.Replace(',', '.');
                    results = conn.Query<Stores>(query);
                }
                else if (typeof(T) == typeof(NPDUniverse))
                {
                    var query = string.Format("SELECT s.* FROM Stores s INNER JOIN {0} n ON s.id = n.storeid WHERE n.productid = {1} AND s.gpslat >= {2} AND s.gpslat <= {3} AND s.gpslng >= {4} AND s.gpslng <= {5}", typeof(T).Name, projectId, latitude1, latitude2, longitude1, longitude2);
                    //replace the commas with periods if the decimal separator is comma
                    query = query.Replace(',', '.');
                    results = conn.Query<Stores>(query);
                }

                return results;
            }
        }

        /// <summary>
        /// Gets the retailers in the parent to the <T> but limits it by the <T> project
        /// </summary>
        /// <returns>The retailers.</returns>
        /// <param name="projectId">Project identifier.</param>
        public static List<Retailers> GetRetailers<T>(int projectId = 0)
        {
            // Returns retailers that have stores in the given project's universe, ordered by name.
            // T must be one of the four universe types, otherwise an ArgumentException is thrown.
            if (typeof(T) != typeof(AssetUniverse) && typeof(T) != typeof(CampaignUniverse) && typeof(T) != typeof(ElementReconUniverse) && typeof(T) != typeof(NPDUniverse))
                throw new ArgumentException("Wrong argument for project type");

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // A projectId of 0 skips all filtering and returns every retailer, including ones
                // with no stores.
                if (projectId == 0)
                {
                    return conn.Table<Retailers>().ToList();
                }
                else
                {
            	    // The builder joins Retailers to the chosen universe table on retailerid and
            	    // filters on the project column, e.g. for CampaignUniverse the project column
            	    // is campaignid.
            	    UniverseQueryBuilder builder = new UniverseQueryBuilder();
                    builder.baseTable = "Retailers";
                    builder.basePk = "id";
                    builder.baseOrderField = "name";
                    builder.projectId = projectId;

                    if (typeof(T) == typeof(AssetUniverse))
                    {
                        builder.universeTable = "AssetUniverse";
                        builder.universeBaseFk = "retailerid";
                        builder.universeProjectFk = "assetid";
                    }
                    else if (typeof(T) == typeof(CampaignUniverse))
                    {
                        builder.universeTable = "CampaignUniverse";
                        builder.universeBaseFk = "retailerid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(ElementReconUniverse))
                    {
                        builder.universeTable = "ElementReconUniverse";
                        builder.universeBaseFk = "retailerid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(NPDUniverse))
                    {
                        builder.universeTable = "NPDUniverse";
                        builder.universeBaseFk = "retailerid";
                        builder.universeProjectFk = "productid";
                    }

                    // ensure table has been created
                    var map = conn.GetMapping<Retailers>();

                    // run the query
                    var query = builder.GetQueryString();
                    var paramz = builder.GetParams();
                    // The project id is passed as a bound parameter rather than placed in the
                    // query text.
                    var result = conn.Query<Retailers>(query, paramz);

                    //check if store exists
                    foreach (Retailers retailer in result.ToList())
                    {
                        // The loop walks a copy made by ToList, so retailers can be removed from
                        // result while iterating. Any retailer without at least one Stores row is
                        // dropped from the result.
                        if (conn.Table<Stores>().Where(s => s.retailerid == retailer.id).FirstOrDefault() == null)
                        {
                            result.Remove(retailer);
                        }
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Gets the regions in the parent to the <T> but limits it by the <T> project
        /// </summary>
        /// <returns></returns>
        /// <param name="projectId">Project identifier.</param>
        public static List<Regions> GetRegions<T>(int projectId = 0)
        {
            // Same shape as GetRetailers, but joins Regions to the universe on regionid; projectId
            // 0 returns every region unfiltered.
            if (typeof(T) != typeof(AssetUniverse) && typeof(T) != typeof(CampaignUniverse) && typeof(T) != typeof(ElementReconUniverse) && typeof(T) != typeof(NPDUniverse))
                throw new ArgumentException("Wrong argument for project type");

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                if (projectId == 0)
                {
                    return conn.Table<Regions>().ToList();
                }
                else
                {
                    UniverseQueryBuilder builder = new UniverseQueryBuilder();
                    builder.baseTable = "Regions";
                    builder.basePk = "id";
                    builder.baseOrderField = "name";
                    builder.projectId = projectId;

                    if (typeof(T) == typeof(AssetUniverse))
                    {
                        builder.universeTable = "AssetUniverse";
                        builder.universeBaseFk = "regionid";
                        builder.universeProjectFk = "assetid";
                    }
                    else if (typeof(T) == typeof(CampaignUniverse))
                    {
                        builder.universeTable = "CampaignUniverse";
                        builder.universeBaseFk = "regionid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(ElementReconUniverse))
                    {
                        builder.universeTable = "ElementReconUniverse";
                        builder.universeBaseFk = "regionid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(NPDUniverse))
                    {
                        builder.universeTable = "NPDUniverse";
                        builder.universeBaseFk = "regionid";
                        builder.universeProjectFk = "productid";
                    }

                    // run the query
                    var query = builder.GetQueryString();
                    var paramz = builder.GetParams();
                    var result = conn.Query<Regions>(query, paramz);

                    //check if store exists
                    foreach (Regions region in result.ToList())
                    {
                        // Regions with no Stores row are removed from result, again iterating over
                        // a copy so the removal is allowed.
                        if (conn.Table<Stores>().Where(s => s.regionid == region.id).FirstOrDefault() == null)
                        {
                            result.Remove(region);
                        }
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Gets the stores in the universe of the recon project
        /// </summary>
        /// <returns>The stores.</returns>
        /// <param name="projectId">Project identifier.</param>
        public static List<Stores> GetReconStores(int projectId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Reads the recon universe rows for the project and looks up each store one by
                // one, keeping the order of the universe rows.
                var recon_stores = conn.Table<ElementReconUniverse>().Where(x => x.campaignid == projectId).ToList();
                List<Stores> _stores = new List<Stores>();
                foreach (ElementReconUniverse recon in recon_stores)
                {
                    // A universe row whose store is missing adds null, and a store listed twice in
                    // the universe appears twice.
                    _stores.Add(conn.Table<Stores>().Where(x => x.id == recon.storeid).FirstOrDefault());
                }

                return _stores;
            }
        }

        /// <summary>
        /// Gets the stores in the parent to the <T> but limits it by the <T> project
        /// </summary>
        /// <returns>The stores.</returns>
        /// <param name="projectId">Project identifier.</param>
        public static List<Stores> GetStores<T>(int projectId = 0)
        {
            // Returns the stores in the given project's universe, ordered by name, with T choosing
            // the universe table; projectId 0 returns all stores.
            if (typeof(T) != typeof(AssetUniverse) && typeof(T) != typeof(CampaignUniverse) && typeof(T) != typeof(ElementReconUniverse) && typeof(T) != typeof(NPDUniverse))
                throw new ArgumentException("Wrong argument for project type");

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                if (projectId == 0)
                {
                    return conn.Table<Stores>().ToList();
                }
                else
                {
                    UniverseQueryBuilder builder = new UniverseQueryBuilder();
                    builder.baseTable = "Stores";
                    builder.basePk = "id";
                    builder.baseOrderField = "name";
                    builder.projectId = projectId;

                    if (typeof(T) == typeof(AssetUniverse))
                    {
                        builder.universeTable = "AssetUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "assetid";
                    }
                    else if (typeof(T) == typeof(CampaignUniverse))
                    {
                        builder.universeTable = "CampaignUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(ElementReconUniverse))
                    {
                        builder.universeTable = "ElementReconUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(NPDUniverse))
                    {
                        builder.universeTable = "NPDUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "productid";
                    }

                    // run the query
                    var query = builder.GetQueryString();
                    var paramz = builder.GetParams();
                    // The builder's DISTINCT keeps each store once even when the universe lists it
                    // more than once; unlike GetRetailers and GetRegions there is no follow-up
                    // filter.
                    return conn.Query<Stores>(query, paramz);
                }
            }
        }

        /// <summary>
        /// Loads the whole universe table for T, filters it in memory by project, then looks up
        /// each store through GetStoresByPk.
        /// </summary>
        public static List<Stores> GetStoresByUniverse<T>(int projectId) where T : new()
        {
            if (typeof(T) != typeof(AssetUniverse) && typeof(T) != typeof(CampaignUniverse) && typeof(T) != typeof(ElementReconUniverse) && typeof(T) != typeof(NPDUniverse))
                throw new ArgumentException("Wrong argument for project type");

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Query<T> returns a List<T>, which is why the casts below to the concrete
                // universe list type succeed in the branch matching T.
                var universe = conn.Query<T>(string.Format("SELECT * FROM {0}", typeof(T).Name));
                var stores = new List<Stores>();
                if (typeof(T) == typeof(AssetUniverse))
                {
                    var assets = (universe as List<AssetUniverse>).FindAll(e => e.assetid == projectId);
                    // GetStoresByPk takes its own connection for each row while this one is still
                    // open; a missing store adds null, and repeated universe rows add repeated
                    // stores.
                    foreach (var a in assets)
                        stores.Add(GetStoresByPk(a.storeid));
                }
                else if (typeof(T) == typeof(CampaignUniverse))
                {
                    var campaigns = (universe as List<CampaignUniverse>).FindAll(e => e.campaignid == projectId);
                    foreach (var c in campaigns)
                        stores.Add(GetStoresByPk(c.storeid));
                }
                else if (typeof(T) == typeof(ElementReconUniverse))
                {
                    var assets = (universe as List<ElementReconUniverse>).FindAll(e => e.campaignid == projectId);
                    foreach (var r in assets)
                        stores.Add(GetStoresByPk(r.storeid));
                }
                else if (typeof(T) == typeof(NPDUniverse))
                {
                    var assets = (universe as List<NPDUniverse>).FindAll(e => e.productid == projectId);
                    foreach (var n in assets)
                        stores.Add(GetStoresByPk(n.storeid));
                }

                return stores;
            }
        }

        /// <summary>
        /// Get all retailers
        /// </summary>
        /// <returns></returns>
        public static List<Retailers> GetAllRetailers()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Retailers>().ToList();
            }
        }

        /// <summary>
        /// Get all regions
        /// </summary>
        /// <returns></returns>
        public static List<Regions> GetAllRegions()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Regions>().ToList();
            }
        }

        /// <summary>
        /// Get all stores
        /// </summary>
        /// <returns></returns>
        public static List<Stores> GetAllStores()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Stores>().ToList();
            }
        }

        /// <summary>
        /// Gets the stores in the parent to the <T> but limits it by the <T> project
        /// </summary>
        /// <returns>The stores.</returns>
        /// <param name="projectId">Project identifier.</param>
        public static List<Stores> GetStoresByRetailerAndRegion<T>(int retailerId, int regionId, int projectId = 0)
        {
            // Returns the stores of one retailer and region that are in the given project's
            // universe, ordered by name.
            if (typeof(T) != typeof(AssetUniverse) && typeof(T) != typeof(CampaignUniverse) && typeof(T) != typeof(ElementReconUniverse) && typeof(T) != typeof(NPDUniverse))
                throw new ArgumentException("Wrong argument for project type");

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                if (projectId == 0)
                {
                    // With projectId 0 the retailer and region arguments are ignored and every
                    // store is returned.
                    return conn.Table<Stores>().ToList();
                }
                else
                {
                    UniverseQueryBuilder builder = new UniverseQueryBuilder();
                    builder.baseTable = "Stores";
                    builder.basePk = "id";
                    builder.baseOrderField = "name";
                    builder.projectId = projectId;
                    // The retailer and region filters are applied only when both ids are above 0;
                    // if either is 0 the result is limited by project alone.
                    builder.regionId = regionId;
                    builder.retailerId = retailerId;

                    if (typeof(T) == typeof(AssetUniverse))
                    {
                        builder.universeTable = "AssetUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "assetid";
                    }
                    else if (typeof(T) == typeof(CampaignUniverse))
                    {
                        builder.universeTable = "CampaignUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(ElementReconUniverse))
                    {
                        builder.universeTable = "ElementReconUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "campaignid";
                    }
                    else if (typeof(T) == typeof(NPDUniverse))
                    {
                        builder.universeTable = "NPDUniverse";
                        builder.universeBaseFk = "storeid";
                        builder.universeProjectFk = "productid";
                    }

                    // run the query
                    var query = builder.GetQueryString();
                    var paramz = builder.GetParams();
                    return conn.Query<Stores>(query, paramz);
                }
            }
        }

        /// <summary>
        /// Creates a user table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool CreateUserTable<T>() where T : new()
        {
            // Creates the table if needed, then runs a count to confirm it can be read; any
            // exception from either step is reported as false.
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    conn.CreateTable<T>();
                    conn.Table<T>().Count();
                    return true;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates a table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool CreateTable<T>() where T : new()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    conn.CreateTable<T>();
                    conn.Table<T>().Count();
                    return true;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks if a table exists
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool TableExists<T>() where T : new()
        {
            // Table<T> does not create anything, so counting a table that does not exist throws
            // and this returns false.
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    conn.Table<T>().Count();
                    return true;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Number of months an asset project is kept after its end date before DeleteStaleAssets
        /// removes it.
        /// </summary>
        private static int _monthsKeepHistorical = 6;

        /// <summary>
        /// Get the table's last sync
        /// </summary>
        /// <param name="table"></param>
        /// <param name="create"></param>
        /// <returns></returns>
        public static LastSyncDown GetLastSync(string table, bool create = false)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Finds the marker for a table by name; only the first matching row is used.
                LastSyncDown lastSync = conn.Table<LastSyncDown>().FirstOrDefault(s => s.table == table);

                // When no marker exists, an unsaved record with the default DateTime value is
                // returned; it is only stored once passed to SetLastSyncDown.
                if (lastSync == null)
                {
                    lastSync = new LastSyncDown
                    {
                        lastSync = new DateTime(),
                        table = table
                    };
                }

                return lastSync;
            }
        }

        /// <summary>
        /// Sets the last sync time for the given table
        /// </summary>
        /// <returns><c>true</c>, if set was last synced, <c>false</c> otherwise.</returns>
        /// <param name="lastSync">Last sync record.</param>
        public static bool SetLastSyncDown(LastSyncDown lastSync)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    // InsertOrReplace matches on the record's primary key, so a record returned by
                    // GetLastSync is overwritten rather than duplicated.
                    conn.InsertOrReplace(lastSync);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }            
            
        /// <summary>
        /// Gets the user from the DB
        /// </summary>
        /// <returns>The user on success, a new Users object on failure</returns>
        public static Users GetUser()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    // Returns the last Users row read, or a new empty Users when the table is
                    // empty or the read throws.
                    return conn.Table<Users>().LastOrDefault<Users>() ?? new Users();
                }
                catch
                {
                    return new Users();
                }
            }
        }

        /// <summary>
        /// Gets the users from the DB
        /// </summary>
        /// <returns>The users on success, an empty list on failure</returns>
        public static List<CompanyUser> GetCompanyUsers(int companyid = 0)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    // A companyid above 0 filters by company, while 0 or less returns every
                    // company user; any exception gives an empty list.
                    if (companyid > 0)
                        return conn.Table<CompanyUser>().Where(c => c.companyid == companyid).ToList() ?? new List<CompanyUser>();

                    return conn.Table<CompanyUser>().ToList();
                }
                catch
                {
                    return new List<CompanyUser>();
                }
            }
        }

        /// <summary>
        /// Updates the user table with a new user
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool SetUser(Users user)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    // creates if not present
                    DBMethods.CreateUserTable<Users>();
                    // CreateUserTable takes its own connection to make sure the table exists; the
                    // delete then empties it so the inserted user is the only row.
                    conn.DeleteAll<Users>();
                    return conn.InsertOrReplace(user) > 0;
                }
                catch
                {
                    return false;
                }
            }
        }               

        /// <summary>
        /// Gets the users from the DB
        /// </summary>
        /// <returns>The users</returns>
        public static List<CompanyUser> GetAllCompanyUsers()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CompanyUser>().ToList();
            }
        }

        /// <summary>
        /// Saves a collection of users
        /// </summary>
        /// <param name="users"></param>
        /// <returns></returns>
        public static bool SetCompanyUsers(List<CompanyUser> users)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                try
                {
                    DBMethods.CreateUserTable<CompanyUser>();
                    conn.DeleteAll<CompanyUser>();
                    // The whole list is inserted in one transaction, and true is returned only
                    // when at least one row was written, so an empty list reports false even
                    // though the table has been cleared.
                    return conn.InsertAll(users, true) > 0;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes asset projects whose end date is more than the retention period ago, together
        /// with their captures, elements and universe rows.
        /// </summary>
        public static void DeleteStaleAssets()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // With six months kept, a project that ended seven months ago is removed, while
                // one that ended five months ago stays.
                var keepFrom = DateTime.Now.AddMonths(-_monthsKeepHistorical);
                var projects = conn.Table<AssetProject>().Where(a => a.enddate < keepFrom);
                foreach (AssetProject project in projects)
                {
                    var elements = conn.Table<AssetElement>().Where(a => a.assetid == project.id);
                    foreach (AssetElement element in elements)
                    {
                        var captures = conn.Table<AssetCapture>().Where(a => a.assetelementid == element.id);
                        foreach (AssetCapture capture in captures)
                            conn.Delete(capture);
                    }

                    // Captures are removed before elements, and elements before the universe rows
                    // and the project, so child rows are gone before the rows they point to.
                    elements = conn.Table<AssetElement>().Where(a => a.assetid == project.id);
                    foreach (AssetElement element in elements)
                        conn.Delete(element);

                    var universe = conn.Table<AssetUniverse>().Where(a => a.assetid == project.id);
                    foreach (AssetUniverse u in universe)
                        conn.Delete(u);

                    conn.Delete(project);
                }
            }
        }

        public static void DeleteStaleCampaign()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Campaign projects are removed as soon as their end date has passed; no retention
                // period applies here.
                var projects = conn.Table<CampaignProject>().Where(a => a.enddate < DateTime.Now);
                foreach (CampaignProject project in projects)
                {
                    var elements = conn.Table<CampaignElement>().Where(a => a.campaignid == project.id);
                    foreach (CampaignElement element in elements)
                    {
                        var captures = conn.Table<CampaignCapture>().Where(a => a.campaignelementid == element.id);
                        foreach (CampaignCapture capture in captures)
                            conn.Delete(capture);
                    }

                    elements = conn.Table<CampaignElement>().Where(a => a.campaignid == project.id);
                    foreach (CampaignElement element in elements)
                        conn.Delete(element);

                    var universe = conn.Table<CampaignUniverse>().Where(a => a.campaignid == project.id);
                    foreach (CampaignUniverse u in universe)
                        conn.Delete(u);

                    conn.Delete(project);
                }
            }
        }

        public static void DeleteStaleNPD()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Same order as the asset and campaign cleanup: SKU captures by element, then
                // elements, universe rows and finally the project.
                var projects = conn.Table<NPDProject>().Where(a => a.enddate < DateTime.Now);
                foreach (NPDProject project in projects)
                {
                    var elements = conn.Table<SKUElement>().Where(a => a.productid == project.id);
                    foreach (SKUElement element in elements)
                    {
                        var captures = conn.Table<SKUCapture>().Where(a => a.productelementid == element.id);
                        foreach (SKUCapture capture in captures)
                            conn.Delete(capture);
                    }

                    elements = conn.Table<SKUElement>().Where(a => a.productid == project.id);
                    foreach (SKUElement element in elements)
                        conn.Delete(element);

                    var universe = conn.Table<NPDUniverse>().Where(a => a.productid == project.id);
                    foreach (NPDUniverse u in universe)
                        conn.Delete(u);

                    conn.Delete(project);
                }
            }
        }

        public static void DeleteStaleRecon()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                var projects = conn.Table<ElementReconProject>().Where(a => a.enddate < DateTime.Now);
                foreach (ElementReconProject project in projects)
                {
                    var elements = conn.Table<ElementReconElement>().Where(a => a.campaignid == project.id);
                    foreach (ElementReconElement element in elements)
                    {
                        var captures = conn.Table<ElementReconCapture>().Where(a => a.elementid == element.id);
                        foreach (ElementReconCapture capture in captures)
                            conn.Delete(capture);
                    }

                    elements = conn.Table<ElementReconElement>().Where(a => a.campaignid == project.id);
                    foreach (ElementReconElement element in elements)
                        conn.Delete(element);

                    // Recon captures are also removed by the project's campaignid, which covers
                    // captures not linked to any of the project's elements.
                    var captures_project = conn.Table<ElementReconCapture>().Where(a => a.campaignid == project.id);
                    foreach (ElementReconCapture capture in captures_project)
                        conn.Delete(capture);

                    var universe = conn.Table<ElementReconUniverse>().Where(a => a.campaignid == project.id);
                    foreach (ElementReconUniverse u in universe)
                        conn.Delete(u);

                    conn.Delete(project);
                }
            }
        }

        /// <summary>
        /// Deletes projects whose end dates have passed, together with their data
        /// </summary>
        public static void DeleteStaleData()
        {
            // Runs the four cleanups one after another; each takes its own connection.
            DeleteStaleAssets();
            DeleteStaleCampaign();
            DeleteStaleRecon();
            DeleteStaleNPD();
        }

        public static List<T> GetElementsWithStatus<T>(SyncResultCode status) where T : ISync, new()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                var type = typeof(T);
                // The table name comes from T and the status is written as the enum's integer
                // value, e.g. for AssetCapture: SELECT * FROM AssetCapture WHERE
                // AssetCapture.status = n.
                var query = string.Format("SELECT * FROM {0} WHERE {1}.status = {2}", type.Name, type.Name, (int)status);
                return conn.Query<T>(query);
            }
        }

        /// <summary>
        /// Deletes a picture from the database
        /// </summary>
        /// <param name="picture"></param>
        /// <returns></returns>
        public static int DeletePictureAudits(PictureCaptures picture)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Removes the picture with this sqliteid and capture type, as the same key can
                // exist in several capture tables; returns how many rows went.
                return conn.Execute("DELETE FROM PictureCaptures WHERE sqliteid = ? AND type = ?", picture.sqliteid, picture.type);
            }
        }
        
        /// <summary>
        /// Count of a certain AssetCapture prior to inserting it.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="capture"></param>
        /// <returns></returns>
        public static int CountDuplicateAssetCapture(AssetElement element, AssetCapture capture)
        {
            // An element with id 0 is treated as having no duplicates, so 0 is returned without a
            // query.
            if (element.id == 0)
                return 0;

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                if (element.hasqrcode)
                {
                    // For QR-coded elements any other capture with the same qrcode counts, across
                    // all elements and stores; excluding the capture's own sqliteid keeps a stored
                    // capture from counting itself.
                    return conn.Table<AssetCapture>().Count(c => c.qrcode == capture.qrcode && c.sqliteid != capture.sqliteid);
                }

                try
                {
                    // Without QR codes, a duplicate is another capture of the same element in the
                    // same store whose qrcode is null, empty or N/A.
                    return conn.Table<AssetCapture>().Count(c => ((c.qrcode == null || c.qrcode == "" || c.qrcode == "N/A") && c.assetelementid == element.id
                        && c.storeid == capture.storeid && c.sqliteid != capture.sqliteid));
                }
                catch (Exception e)
                {
                    throw e;
                }

            }
        }

        /// <summary>
        /// Count of a certain CampaignCapture prior to inserting it.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="capture"></param>
        /// <returns></returns>
        public static int CountDuplicateCampaignCapture(CampaignElement element, CampaignCapture capture)
        {
            if (element.id == 0)
                return 0;

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                if (element.hasqrcode)
                {
                    // Unlike the asset version, the capture's own row is not excluded, so a
                    // capture already in the table counts itself.
                    return conn.Table<CampaignCapture>().Count(c => c.qrcode == capture.qrcode);
                }

                return conn.Table<CampaignCapture>().Count(c => ((c.qrcode == null || c.qrcode == "" || c.qrcode == "N/A") &&
                    c.campaignelementid == element.id && c.storeid == capture.storeid));
            }
        }

        /// <summary>
        /// Count of a certain SKUCapture prior to inserting it.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="capture"></param>
        /// <returns></returns>
        public static int CountSKUCapture(SKUElement element, SKUCapture capture)
        {
            if (element == null || element.id == 0)
                return 0;

            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // A null barcode also differs from an empty string, so it takes this branch and
                // matches on qrcode and store.
                if (element.barcode != "")
                {
                    return conn.Table<SKUCapture>().Count(c => c.qrcode == capture.qrcode && c.storeid == capture.storeid);
                }

                // Otherwise counts captures of this element in the same store whose qrcode is
                // null, empty or N/A.
                return conn.Table<SKUCapture>().Count(c => ((c.qrcode == null || c.qrcode == "" || c.qrcode == "N/A") &&
                    c.storeid == capture.storeid && c.productelementid == element.id && c.storeid == capture.storeid));
            }
        }

        /// <summary>
        /// Returns the category with that id, or null if none; GetProjectCategoryById runs the same
        /// lookup.
        /// </summary>
        public static Categories SelectCategory(int categoryId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Categories>().FirstOrDefault(e => e.id == categoryId);
            }
        }

        public static List<AssetElement> GetAssetElements(int assetProjectsId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<AssetElement>().Where(e => e.assetid == assetProjectsId).ToList();
            }
        }
        public static List<AssetCapture> GetAssetCaptures(int assetProjectsId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<AssetCapture>().Where(e => e.assetid == assetProjectsId).ToList();
            }
        }

        public static List<CampaignElement> GetCampaignElements(int campaignId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CampaignElement>().Where(e => e.campaignid == campaignId).ToList();
            }
        }

        public static List<ElementReconElement> GetCampaignElementRecon(int campaignId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<ElementReconElement>().Where(e => e.campaignid == campaignId).ToList();
            }
        }

        public static List<CampaignElementQuantities> GetCampaignElementQuantities(int campaignId)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CampaignElementQuantities>().Where(e => e.campaignid == campaignId).ToList();
            }
        }

        public static List<SKUElement> GetSKUElements(int productid)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<SKUElement>().Where(e => e.productid == productid).ToList();
            }
        }

        /// <summary>
        /// Returns CampaignCapture rows whose campaignid matches the given id.
        /// </summary>
        public static List<CampaignCapture> GetElementReconElements(int elementreconprojectid)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CampaignCapture>().Where(e => e.campaignid == elementreconprojectid).ToList();
            }
        }

        /// <summary>
        /// Each of these primary key lookups returns null when no row has the id.
        /// </summary>
        public static Stores GetStoresByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Stores>().FirstOrDefault(e => e.id == id);
            }
        }

        public static Retailers GetRetailerByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Retailers>().FirstOrDefault(e => e.id == id);
            }
        }

        public static Regions GetRegionByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Regions>().FirstOrDefault(e => e.id == id);
            }
        }

        public static AssetProject GetAssetProjectByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<AssetProject>().FirstOrDefault(e => e.id == id);
            }
        }

        public static Categories GetProjectCategoryById(int categoryid)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Categories>().FirstOrDefault(e => e.id == categoryid);
            }
        }

        public static CampaignProject GetCampaignProjectByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CampaignProject>().FirstOrDefault(e => e.id == id);
            }
        }
        public static List<Models.Company> GetCompany()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<Company>().ToList();
            }
        }

        public static NPDProject GetNPDProjectByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<NPDProject>().FirstOrDefault(e => e.id == id);
            }
        }

        public static ElementReconProject GetElementReconProjectByPk(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<ElementReconProject>().FirstOrDefault(e => e.id == id);
            }
        }

        public static AssetCapture GetAssetCaptureById(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<AssetCapture>().FirstOrDefault(e => e.sqliteid == id);
            }
        }

        public static CampaignCapture GetCampaignCaptureById(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CampaignCapture>().FirstOrDefault(e => e.sqliteid == id);
            }
        }

        public static SKUCapture GetSKUCaptureById(int id)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<SKUCapture>().FirstOrDefault(e => e.sqliteid == id);
            }
        }

        /// <summary>
        /// Matches on the project's campaignid, not on its own id, and returns the first capture
        /// with that qrcode or null.
        /// </summary>
        public static CampaignCapture GetElementReconByBarcode(string qrcode, ElementReconProject project)
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                return conn.Table<CampaignCapture>().FirstOrDefault(e => e.qrcode == qrcode && e.campaignid == project.campaignid);
            }
        }

        public static string GetPrivacyPolicy()
        {
            using (SQLite.SQLiteConnection conn = SqliteDB.UserDBConnection)
            {
                // Requires a Content row of type privacy-policy; without one FirstOrDefault gives
                // null and reading content throws.
                return conn.Table<Content>().Where(x => x.type == "privacy-policy").FirstOrDefault().content;
            }
        }

        /// <summary>
        /// Builds a SELECT that returns distinct base rows (retailers, regions or stores) joined to
        /// a universe table and limited to one project, with parameters whose order matches the
        /// placeholders.
        /// </summary>
        class UniverseQueryBuilder
        { 
            public string baseTable { get; set; }
            public string basePk { get; set; }
            public string baseOrderField { get; set; }

            public string universeTable { get; set; }
            public string universeBaseFk { get; set; }
            public string universeProjectFk { get; set; }
            public int projectId { get; set; }
            public int regionId { get; set; }
            public int retailerId { get; set; }

            public string GetQueryString()
            {
                // Example for GetRetailers with CampaignUniverse: SELECT DISTINCT b.* FROM
                // Retailers b INNER JOIN CampaignUniverse u ON b.id = u.retailerid WHERE
                // u.campaignid = ? ORDER BY b.name.
                var query = string.Format("SELECT DISTINCT b.* FROM {0} b INNER JOIN", baseTable) +
                    string.Format(" {0} u ON b.{1} = u.{2}", universeTable, basePk, universeBaseFk) +
                    string.Format(" WHERE u.{0} = ?", universeProjectFk);

                // Both ids must be above 0 for the retailer and region filter to be added;
                // GetParams uses the same test so the placeholder count always matches the
                // parameter count.
                if (regionId > 0 && retailerId > 0)
                {
                    query += " AND b.retailerid = ? AND b.regionid = ?";
                }

                query += string.Format(" ORDER BY b.{0}", baseOrderField);

                return query;
            }

            public object[] GetParams()
            {
                var parames = new List<object>();

                // The project id always comes first, matching the first placeholder; with both
                // filters on, the array is projectId, retailerId, regionId, e.g. 7, 3, 12.
                parames.Add(projectId);

                if (regionId > 0 && retailerId > 0)
                {
                    parames.Add(retailerId);
                    parames.Add(regionId);
                }

                return parames.ToArray();
            }
        }
    }
}
