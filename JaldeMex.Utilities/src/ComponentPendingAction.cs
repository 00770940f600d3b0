/*
 * Plain settable record pairing a product's name and label with a Valvilia name and label, a
 * source path and an action string.
 */
namespace JaldeMex.Utilities
{
    public class ComponentPendingAction
    {
        public string ProductName { get; set; }
        public string ProductLabel { get; set; }
        public string ValviliaLabel { get; set; }
        public string ValviliaName { get; set; }
        public string SourcePath { get; set; }
        public string Action { get; set; }
    }
}
