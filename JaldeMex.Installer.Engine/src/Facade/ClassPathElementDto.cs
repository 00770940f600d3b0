/*
 * One path element: an integer weight and its translation text.
 */
namespace JaldeMex.Installer.Engine.Facade
{
    public class ClassPathElementDto
    {
        public int Weight { get; set; }
        public string Translation { get; set; }
    }
}
