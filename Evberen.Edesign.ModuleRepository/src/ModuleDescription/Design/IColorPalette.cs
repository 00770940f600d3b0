using SD = System.Drawing;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Design
{ 
    /// <summary>
    /// Enthält Farbwerte zur Charakterisierung von Module und andere Geräte
    /// </summary>
    public interface IColorPalette
    {
        /// <summary>
        /// Vordergrundfarbe
        /// </summary>
        SD.Color ForeColor { get; }

        /// <summary>
        /// Hintergundfarbe 1 (BackColor1 == BackColor2 -> Gradient nicht sichtbar, Uni-Farbe)  
        /// </summary>
        SD.Color BackColor1 { get; }

        /// <summary>
        /// Hintergundfarbe 2 (BackColor1 == BackColor2 -> Gradient nicht sichtbar 
        /// </summary>
        SD.Color BackColor2 { get; }

        /// <summary>
        /// Rahmenfarbe
        /// </summary>
        SD.Color BorderColor { get; }
    }
}
