/*
 * Describes one prerequisite by name, description, URL, registry key path and id, all set by the
 * constructor in that argument order. The setters are protected, so only derived classes such as
 * Framework35SP1 can change them afterward.
 */
namespace JaldeMex.Installer.Engine.RequiredComponents
{
    public class RequiredComponent
    {
        public RequiredComponent(string name, string description, string url, string registryKey, string id)
        {
            this.Name = name;
            this.Description = description;
            this.Url = url;
            this.RegistryKey = registryKey;
            this.Id = id;
        }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        public string Url { get; protected set; }

        public string RegistryKey { get; protected set; }

        public string Id { get; protected set; }
    }
}
