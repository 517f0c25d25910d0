using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Hub.Core.InstallService
{
    /// <summary>
    /// The Version number of an Brasarix exe, derived from string. Argument supports comparison. like: &gt;, &lt;
    /// Number may be release candidates, indicated by: "-##" in order to indicate that is is not a full released version.
    /// These numbers weak than non-rc versions: higher Major/Minor, or Release solutions are.
    /// It is not stronger that the above, but indicates that the rc itself is stronger, like comparing 5.2.rc11 to 5.2.rc2--we take 5.2.rc11 in that case.
    /// </summary>
    public class BrasarixVersionNumberModel : IComparable<BrasarixVersionNumberModel>
    {
        /// <summary>
        /// The Version number of an Brasarix exe, derived from an string([major][minor][revision]), supports comparison: like: &gt;, &lt;
        /// Number may be release candidates, indicated by: "-##" in order to indicate that is is not a full released version.
        /// These numbers weak than non-rc versions: higher Major/Minor, or Release solutions are. It is not stronger that the
        /// above, but indicates that the rc itself is stronger, like comparing 5.2.rc11 to 5.2.rc2--we take 5.2.rc11 in that case.
        /// </summary>
        public BrasarixVersionNumberModel(int major, int minor, string revision)
        {
            // RevisionDigit stays 0 and IsRC stays false here, so CompareTo ignores the revision
            // text of instances built this way.
            Major = major;
            Minor = minor;
            Revision = revision;
        }

        public BrasarixVersionNumberModel(string version)
        {
            // Accepts "5.2.11", "5.2-rc11", "5.2.rc11" and "5-2.11". If the text does not match,
            // Major and Minor stay 0, Revision stays null and IsRC stays false.
            var match = Regex.Match(version, $@"^(?'major'\d+)[-\.](?'minor'\d+)[-\.](?'rev'(?'rc'rc)?(?'revDig'\d+))$");
            if (match.Success)
            {
                Major = int.Parse(match.Groups["major"].Value);
                Minor = int.Parse(match.Groups["minor"].Value);
                // Revision keeps the "rc" prefix, e.g. "rc11", while RevisionDigit holds 11.
                Revision = match.Groups["rev"].Value;
                RevisionDigit = int.Parse(match.Groups["revDig"].Value);
                IsRC = match.Groups["rc"].Success;
            }
        }

        public int Major { get; }
        public int Minor { get; }
        private int RevisionDigit { get; }
        private bool IsRC { get; }
        public string Revision { get; }

        public override string ToString() => $"{Major}.{Minor}{(IsRC ? '-' : '.')}{Revision}";

        public override bool Equals(
#nullable enable
            object? obj
#nullable restore
            )
        {
            // Requires the exact same runtime type, and a null obj gives false.
            if (obj?.GetType() != GetType()) return false;
            var o = (BrasarixVersionNumberModel)obj;
            // Only the Revision text is compared, so "5.2.011" and "5.2.11" are not equal although
            // CompareTo returns 0.
            return o.Major == Major &&
                   o.Minor == Minor &&
                   o.Revision == Revision;
        }

        /// <summary>
        /// other must not be null.
        /// </summary>
        public int CompareTo(BrasarixVersionNumberModel other)
        {
            var majorCompare = Major.CompareTo(other.Major);
            if (majorCompare != 0) return majorCompare;
            var minorCompare = Minor.CompareTo(other.Minor);
            if (minorCompare != 0) return minorCompare;
            // Revision digits are compared only when both or neither are RC. Otherwise the RC
            // ranks lower, e.g. 5.2-rc11 < 5.2.3.
            if (!(IsRC || other.IsRC) || (IsRC && other.IsRC))
            {
                //both RC - next test, otherwise - default true
                var revDigCompare = RevisionDigit.CompareTo(other.RevisionDigit);
                if (revDigCompare != 0) return revDigCompare;
            }
            if (IsRC && !other.IsRC) return -1;
            if (other.IsRC && !IsRC) return 1;
            return 0;
        }

        #region Compare operators

        public static bool operator >(BrasarixVersionNumberModel obj1, BrasarixVersionNumberModel obj2) =>
            obj1.CompareTo(obj2) == 1;
        public static bool operator <(BrasarixVersionNumberModel obj1, BrasarixVersionNumberModel obj2) =>
            obj1.CompareTo(obj2) == -1;
        public static bool operator >=(BrasarixVersionNumberModel obj1, BrasarixVersionNumberModel obj2) =>
            obj1.CompareTo(obj2) is >= 0;
        public static bool operator <=(BrasarixVersionNumberModel obj1, BrasarixVersionNumberModel obj2) =>
            obj1.CompareTo(obj2) is <= 0;

        /// <summary>
        /// Two nulls are equal. A null and a non-null are not.
        /// </summary>
        public static bool operator ==(
#nullable enable
            BrasarixVersionNumberModel? obj1, BrasarixVersionNumberModel? obj2) =>
            obj1 is null ? obj2 is null : obj1.Equals(obj2);

        public static bool operator !=(BrasarixVersionNumberModel? obj1, BrasarixVersionNumberModel? obj2) =>
#nullable restore
            !(obj1 == obj2);
        #endregion
    }
}
