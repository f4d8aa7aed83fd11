/*
 * Holds plain data: a five-value enum and a sealed class made only of public fields, with no
 * methods.
 */
namespace ZendeNex {
    using System.Runtime.CompilerServices;
    using jQueryApi;
	
    /// <summary>
    /// unknown is listed first, so it is this enum's default value, zero.
    /// </summary>
    public enum ThingType { unknown, gladheart, grid, rampage, placemat }

    public sealed class GridData {
        public string ownerId;
        public string userName;
        public bool shared;
        public string fileName;
        public double utc_modified;
        public string name;

        public string html;
    }
}
