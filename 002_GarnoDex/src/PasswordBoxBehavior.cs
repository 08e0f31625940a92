/*
 * Keeps PasswordBoxHelper's attached password value in step with a PasswordBox. Attaching
 * subscribes to PasswordChanged, detaching unsubscribes, and each change copies the box's Password
 * into the helper.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace GarnoDex
{
    /// <summary>
    /// 密码行为类
    /// </summary>
    public class PasswordBoxBehavior : Behavior<PasswordBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PasswordChanged += OnPasswordChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing stops a detached behavior from still responding to the box.
            AssociatedObject.PasswordChanged -= OnPasswordChanged;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox;
            var pwd = PasswordBoxHelper.GetPassword(box);

            //avoid notify twice
            if (box != null && box.Password != pwd)
            {
                // Writing only when the two values differ stops a value that already matches from
                // being set again.
                PasswordBoxHelper.SetPassword(box, box.Password);
            }
        }
    }
}
