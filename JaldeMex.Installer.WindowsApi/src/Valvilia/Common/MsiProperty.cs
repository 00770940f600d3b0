/*
 * Pairs a key, fixed at construction, with a value that can change.
 */
namespace Valvilia.Common
{
    public class MsiProperty
    {
        public string Key { get; private set; }
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public string Value { get; set; }

        public MsiProperty(string Key)
        {
            this.Key = Key;
        }
    }
}
