/*
 * Holds one component name; SetDTO lists these in its ComponentNameList.
 */
namespace JaldeMex.Installer.Engine.DTOs
{
    public class ComponentNameDTO
    {
        public string Name { get; set; }
    }
}
