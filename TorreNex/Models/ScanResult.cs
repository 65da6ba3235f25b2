/*
 * Stores a scanned item's barcode, name and recommended selling price, and exposes one lazily
 * created shared instance so that callers using Instance read and overwrite the same values.
 */
using TorreNex.Models;

namespace TorreNex.Models
{
    public class ScanResult
    {

        string barcode;
        float _recsellingprice;
        string name;

        /// <summary>
        /// Stays null until Instance is first read, which then creates it and returns it on every
        /// later read.
        /// </summary>
        static ScanResult _instance;
        public static ScanResult Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ScanResult();
                }
                return _instance;
            }
        }
        public string Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }

        /// <summary>
        /// Any float is stored as given, with no range check.
        /// </summary>
        public float recsellingprice
        {
            get { return _recsellingprice; }
            set { _recsellingprice = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
   
}
