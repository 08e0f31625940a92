/*
 * Adds an attached Password property for PasswordBox, because the box's own Password cannot be
 * data-bound. Setting the attached value pushes it into the box through the change callback; the
 * default value is an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarnoDex
{
    public class PasswordBoxHelper
    {
        public static string GetPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        // Using a DependencyProperty as the backing store for Password.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password"
            , typeof(string), typeof(PasswordBoxHelper),
                   new PropertyMetadata("", new PropertyChangedCallback(OnPasswordPropertyChanged)));

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox password = sender as PasswordBox;
            string t = (string)e.NewValue;
            // The comparison skips the assignment when the box already shows the text, and targets
            // that are not a PasswordBox are ignored.
            if (password != null && password.Password != t)
            {
                password.Password = t;
            }
        }
    }
}
