// Stand-in for MaterialDesignThemes' DrawerHost: content with a top and a bottom drawer (and the
// left drawer's content property, which IOTClient's XAML names).
// An open drawer shows its content over a dimmed main content; a click on the dimmed part closes
// the open drawers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    [TemplatePart(Name = OverlayPartName, Type = typeof(UIElement))]
    public class DrawerHost : ContentControl
    {
        private const string OverlayPartName = "PART_Overlay";

        public static readonly DependencyProperty TopDrawerContentProperty = DependencyProperty.Register(nameof(TopDrawerContent), typeof(object), typeof(DrawerHost));
        public static readonly DependencyProperty BottomDrawerContentProperty = DependencyProperty.Register(nameof(BottomDrawerContent), typeof(object), typeof(DrawerHost));
        public static readonly DependencyProperty LeftDrawerContentProperty = DependencyProperty.Register(nameof(LeftDrawerContent), typeof(object), typeof(DrawerHost));
        public static readonly DependencyProperty IsTopDrawerOpenProperty = DependencyProperty.Register(nameof(IsTopDrawerOpen), typeof(bool), typeof(DrawerHost), new PropertyMetadata(false, OnOpenChanged));
        public static readonly DependencyProperty IsBottomDrawerOpenProperty = DependencyProperty.Register(nameof(IsBottomDrawerOpen), typeof(bool), typeof(DrawerHost), new PropertyMetadata(false, OnOpenChanged));
        private static readonly DependencyPropertyKey IsAnyDrawerOpenKey = DependencyProperty.RegisterReadOnly(nameof(IsAnyDrawerOpen), typeof(bool), typeof(DrawerHost), new PropertyMetadata(false));
        public static readonly DependencyProperty IsAnyDrawerOpenProperty = IsAnyDrawerOpenKey.DependencyProperty;

        static DrawerHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DrawerHost), new FrameworkPropertyMetadata(typeof(DrawerHost)));
        }

        public object TopDrawerContent { get => GetValue(TopDrawerContentProperty); set => SetValue(TopDrawerContentProperty, value); }
        public object BottomDrawerContent { get => GetValue(BottomDrawerContentProperty); set => SetValue(BottomDrawerContentProperty, value); }
        public object LeftDrawerContent { get => GetValue(LeftDrawerContentProperty); set => SetValue(LeftDrawerContentProperty, value); }
        public bool IsTopDrawerOpen { get => (bool)GetValue(IsTopDrawerOpenProperty); set => SetValue(IsTopDrawerOpenProperty, value); }
        public bool IsBottomDrawerOpen { get => (bool)GetValue(IsBottomDrawerOpenProperty); set => SetValue(IsBottomDrawerOpenProperty, value); }
        public bool IsAnyDrawerOpen => (bool)GetValue(IsAnyDrawerOpenProperty);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild(OverlayPartName) is UIElement overlay)
                overlay.MouseLeftButtonDown += (s, e) => { IsTopDrawerOpen = IsBottomDrawerOpen = false; };
        }

        private static void OnOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DrawerHost host = (DrawerHost)d;
            host.SetValue(IsAnyDrawerOpenKey, host.IsTopDrawerOpen || host.IsBottomDrawerOpen);
        }
    }
}
