using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace JaldeMex.Installer.Controls
{
    /// <summary>
    /// One bar of the InProgressOverlay: a rectangle whose opacity pulses while it is shown. Its
    /// width follows the overlay's width through SizeChange.
    /// </summary>
    public class LoadingRectangle : ContentControl
    {
        private const double WidthShareOfOverlay = 0.04;
        private readonly Rectangle _rectangle;

        public LoadingRectangle()
        {
            _rectangle = new Rectangle
            {
                Width = 12,
                Height = 12,
                Margin = new Thickness(3),
                Fill = new SolidColorBrush(Color.FromRgb(61, 205, 88))
            };
            Content = _rectangle;
            Loaded += (s, e) => _rectangle.BeginAnimation(OpacityProperty,
                new DoubleAnimation(1.0, 0.2, TimeSpan.FromSeconds(0.6))
                {
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever
                });
        }

        public void SizeChange(object sender, SizeChangedEventArgs e)
        {
            var side = Math.Max(4, e.NewSize.Width * WidthShareOfOverlay);
            _rectangle.Width = side;
            _rectangle.Height = side;
        }
    }
}
