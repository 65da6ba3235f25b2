/*
 * Static helpers for the app's local SQLite file, resolving its path through the platform IHelper
 * service from DependencyService. CreateDBIfNotExists checks whether the file exists and, only if
 * it does not, opens a connection to create it. It then builds three groups of tables in order:
 * meta, upstream capture and downstream reference, all through DBMethods. UserDBConnection hands
 * out new connections to the same file for other code.
 */
using System;
using TorreNex.Helper;
using TorreNex.Models;
using Xamarin.Forms;
using TorreNex.Services;

using SQLite;

namespace TorreNex.LocalDB
{
    public static class SqliteDB
    {
        /// <summary>
        /// A bare file name, not a path; IHelper.FilePath turns it into the full location, and
        /// IHelper.FileExists checks it by this same name.
        /// </summary>
        public static string DBFile = "torrenex7.db";

        public static string DBPath { get; set; }
        public static string UserFilePath { get; set; }

        /// <summary>
        /// Every read opens a new connection that the caller owns and must dispose; the true
        /// argument makes sqlite-net store DateTime values as ticks.
        /// </summary>
        public static SQLiteConnection UserDBConnection
        {
            get
            {
                var helper = DependencyService.Get<IHelper>();

                return new SQLiteConnection(helper.FilePath(DBFile), true);
            }
        }

        /*
	 * DATABASE METHODS
	 ***/

        /// Checks if DB exists.
        public static bool DBExists()
        {
            var helper = DependencyService.Get<IHelper>();
            return helper.FileExists(DBFile);
        }

        /// Creates the database including all tables.
        public static void CreateDBIfNotExists()
        {
            // Table creation runs only when the file is missing, so tables added to these lists
            // later are never created in a file that already exists.
            if (!DBExists())
            {
                var helper = DependencyService.Get<IHelper>();
                // With sqlite-net's default open flags, opening this connection creates the empty
                // file; the tables themselves are created through DBMethods.
                using (var connection = new SQLiteConnection(helper.FilePath(DBFile), true))
                {
                    CreateMetaTables();
                    CreateUpstreamTables();
                    CreateDownstreamTables();
                }
            }
        }

        private static Boolean CreateMetaTables()
        {
            try
            {
                // && stops at the first CreateTable that returns false, so the tables after it are
                // not attempted; any exception is turned into false.
                return DBMethods.CreateTable<LastSyncDown>() &&
                    DBMethods.CreateTable<CacheModel>();

            }
            catch
            {
                return false;
            }
        }

        private static Boolean CreateUpstreamTables()
        {
            try
            {
                return DBMethods.CreateTable<AssetCapture>() &&
                         DBMethods.CreateTable<CampaignCapture>() &&
                         DBMethods.CreateTable<SKUCapture>() &&
                         DBMethods.CreateTable<ElementReconCapture>() &&
                         DBMethods.CreateTable<PictureCaptures>();
            }
            catch
            {
                return false;
            }
        }

        private static bool CreateDownstreamTables()
        {
            try
            {
                // The chain runs top to bottom, so a failure part way through leaves only the
                // earlier tables created.
                return
                    DBMethods.CreateTable<AssetUniverse>() &&
                    DBMethods.CreateTable<AssetElementQuantities>() &&
                    DBMethods.CreateTable<AssetElement>() &&
                    DBMethods.CreateTable<AssetProject>() &&

                    DBMethods.CreateTable<CampaignUniverse>() &&
                    DBMethods.CreateTable<CampaignElement>() &&
                    DBMethods.CreateTable<CampaignElementQuantities>() &&
                    DBMethods.CreateTable<CampaignProject>() &&

                    DBMethods.CreateTable<NPDUniverse>() &&
                    DBMethods.CreateTable<SKUElement>() &&
                    DBMethods.CreateTable<NPDProject>() &&

                    DBMethods.CreateTable<ElementReconProject>() &&
                    DBMethods.CreateTable<ElementReconElement>() &&
                    DBMethods.CreateTable<ElementReconUniverse>() &&

                    DBMethods.CreateTable<Categories>() &&
                    DBMethods.CreateTable<Countries>() &&
                    DBMethods.CreateTable<Lookups>() &&
                    DBMethods.CreateTable<RegionDetails>() &&
                    DBMethods.CreateTable<Regions>() &&
                    DBMethods.CreateTable<Retailers>() &&
                    DBMethods.CreateTable<Stores>() &&
                    DBMethods.CreateTable<Company>() &&
                    DBMethods.CreateTable<Content>();

            }
            catch
            {
                return false;
            }
        }
    }
}
