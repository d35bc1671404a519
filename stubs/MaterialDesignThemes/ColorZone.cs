// Stand-in for MaterialDesignThemes' ColorZone and PackIcon: a coloured content area and a
// vector icon.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public enum ColorZoneMode
    {
        Standard,
        PrimaryLight
    }

    public class ColorZone : ContentControl
    {
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(ColorZoneMode), typeof(ColorZone), new PropertyMetadata(ColorZoneMode.Standard));

        static ColorZone()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorZone), new FrameworkPropertyMetadata(typeof(ColorZone)));
        }

        public ColorZoneMode Mode { get => (ColorZoneMode)GetValue(ModeProperty); set => SetValue(ModeProperty, value); }
    }

    public enum PackIconKind
    {
        Menu
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(PackIconKind.Menu));

        static PackIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));
        }

        public PackIconKind Kind { get => (PackIconKind)GetValue(KindProperty); set => SetValue(KindProperty, value); }
    }
}
