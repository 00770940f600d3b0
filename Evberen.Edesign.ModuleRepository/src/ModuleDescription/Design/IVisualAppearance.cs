using SD = System.Drawing;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Design
{
    /// <summary>
    /// Bekannte Modul-Formen
    /// </summary>
    public enum ModuleShape
    {
        /// <summary>
        /// Rechteck
        /// </summary>
        Rectangle,

        /// <summary>
        /// Rechteck mit abgerundeten Ecken
        /// </summary>
        RoundedRectangle,
    }

    /// <summary>
    /// beschreibt das äußere Aussehen einer Instanz im Kontext der
    /// graphischen Repräsentation als Node eines Netzwerk
    /// </summary>
    public interface IVisualAppearance
    {
        /// <summary>
        /// Modul-Form <see cref="ModuleShape"/>
        /// </summary>
        ModuleShape Shape { get; }

        /// <summary>
        /// Zugriff auf die Defaultfarbtabelle 
        /// </summary>
        IColorPalette DefaultColorPalette { get; }

        /// <summary>
        /// Zugriff auf die zusätzliche Farbtabellenschüssel
        /// </summary>
        string[] AdditionalColorPaletteKeys { get; }

        /// <summary>
        /// Zugriff auf die zusätzliche Farbtabelle
        /// </summary>
        /// <param name="paletteKey">Tabellenschlüssel</param>
        /// <returns></returns>
        IColorPalette GetAdditionalColorPalette(string paletteKey);
    }
}
