/*
 * Saves a window's restore bounds under the current user's registry, keyed by the window's Name,
 * and applies them again when the window is opened later.
 */
using Microsoft.Win32;
using NLog;
using System;
using System.Windows; 

namespace HisAgent.Utility
{
    public class WindowUtils
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private static readonly string _regPath = @"@Software/HisAgent/WindowBounds/";

        public static void SaveSize(Window window)
        {
            string path = _regPath + window.Name;
            // CreateSubKey opens or creates the key, so repeated saves overwrite the same value;
            // the Rect is stored as its ToString text, which SetSize parses back.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(path);
            //设置键值
            key.SetValue("Bounds", window.RestoreBounds);
            key.Close();
        }

        public static void SetSize(Window window)
        {
            // Windows sized to their content keep that sizing; saved bounds apply only when sizing
            // is manual.
            if (window.SizeToContent != SizeToContent.Manual)
            {
                return;
            }

            string path = _regPath + window.Name;

            RegistryKey key = Registry.CurrentUser.OpenSubKey(path);
            if (key == null)
            {
                return;
            }

            try
            {
                // A missing value becomes "" here, which Rect.Parse rejects with an exception that
                // the catch logs.
                string str = key.GetValue("Bounds") + "";

                Rect rect = Rect.Parse(str);


                // Empty bounds are saved as "Empty", which parses to Rect.Empty with a Top of
                // positive infinity, so such a save is not applied.
                if (Double.IsNaN(rect.Top) || Double.IsInfinity(rect.Top))
                {
                    logger.Info("浏览记录位置错误");
                    return;
                }

                window.Top = rect.Top;
                window.Left = rect.Left;
                window.Width = rect.Width;
                window.Height = rect.Height;
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
            finally
            {
                key.Close();
            }
        }



    }
}
