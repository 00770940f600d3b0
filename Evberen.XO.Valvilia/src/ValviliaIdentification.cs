/*
 * Value type for a package's identity made of name, version, vendor and category, all required and
 * unchangeable after construction. Equality compares the three strings case-insensitively and the
 * version by value. The == and != operators and GetHashCode follow that same comparison, so == can
 * be used wherever two identifications are compared.
 */
using System;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     A distinct identification for an Valvilia Package contains name, version and vendor and finally a category.
    ///     Other packages may differ because of other versions. The <see cref="category" /> can be
    ///     * "SystemPackage"
    ///     * "TargetDevicePackage"
    ///     * "TargetDeviceDescription"
    ///     * "ApplicationPackage"
    ///     * "ApplicationEditingComponentPackage"
    /// </summary>
    public class ValviliaIdentification
    {
        /// <param name="category">
        ///     Category of the valvilia package. "SystemPackage", "TargetDevicePackage", "TargetDeviceDescription",
        ///     "ApplicationPackage", "ApplicationEditingComponentPackage" and maybe others like "EWS", "Documentation" or such...
        /// </param>
        public ValviliaIdentification(string name, Version version, string vendor, string category)
        {
            // Rejecting nulls here lets Equals, GetHashCode and ToString use the fields without
            // null checks.
            if (name == null)
            {
                throw new ArgumentNullException("name - must not be null");
            }

            if (version == null)
            {
                throw new ArgumentNullException("version - must not be null");
            }

            if (vendor == null)
            {
                throw new ArgumentNullException("vendor - must not be null");
            }

            if (category == null)
            {
                throw new ArgumentNullException("category - must not be null");
            }

            this.name = name;
            this.version = version;
            this.vendor = vendor;
            this.category = category;
        }

        public string Name
        {
            get { return name; }
        }

        public Version Version
        {
            get { return version; }
        }

        public string Vendor
        {
            get { return vendor; }
        }

        public string Category
        {
            get { return category; }
        }

        public override bool Equals(object obj)
        {
            ValviliaIdentification other = obj as ValviliaIdentification;

            if (other == null)
            {
                return false;
            }

            return string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(vendor, other.vendor, StringComparison.OrdinalIgnoreCase)
                   && version == other.version
                   && string.Equals(category, other.category, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Lower-casing the strings before hashing keeps the hash from changing with letter
            // case; XOR combines the four hashes.
            return (name.ToLower().GetHashCode() ^ vendor.ToLower().GetHashCode()
                    ^ version.GetHashCode() ^ category.ToLower().GetHashCode());
        }

        public static bool operator ==(ValviliaIdentification a, ValviliaIdentification b)
        {
            // This also covers both sides being null, which counts as equal.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // Casting to object makes these plain reference checks, so this operator isn't called
            // recursively.
            if (((object) a == null) || ((object) b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(ValviliaIdentification a, ValviliaIdentification b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1} ({2}) - {3}", name, version, vendor, category);
        }

        private string name;
        private Version version;
        private string vendor;
        private string category;
    } // end of class ValviliaIdentification
}
