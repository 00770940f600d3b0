/*
 * Pairs a text with its language, so SetDTO can hold per-language strings.
 */
namespace JaldeMex.Installer.Engine.DTOs
{
    public class ElementWithLangDTO
    {
        public string Language { get; set; }
        public string Text { get; set; }
    }
}
