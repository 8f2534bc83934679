using System;
using System.Reflection;
using System.Windows;

namespace BelveNex.Utilities.v11
{
    /// <summary>
    /// Tells the user of an error in a message box titled with the product name.
    /// </summary>
    public static class ExceptionManager
    {
        public static void HandleException(string productName, Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            MessageBox.Show(ex.Message, productName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Titles the message with the running program's product name.
        /// </summary>
        public static void HandleException(Exception ex)
        {
            HandleException(GetProductName(), ex);
        }

        private static string GetProductName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry == null)
            {
                return string.Empty;
            }

            AssemblyProductAttribute product = entry.GetCustomAttribute<AssemblyProductAttribute>();
            if (product != null && !string.IsNullOrEmpty(product.Product))
            {
                return product.Product;
            }

            return entry.GetName().Name;
        }
    }
}
