/*
 * Reports the outcome of replacing one product with another: a success flag plus the labels before
 * and after, all fixed at construction.
 */
using System;

namespace JaldeMex.Installer.Engine.Product
{
    public class UpdateProductEventArgs : EventArgs
    {
        public UpdateProductEventArgs(bool isSuccess, string oldProductLabel, string newProductLabel)
        {
            OldProductLabel = oldProductLabel;
            NewProductLabel = newProductLabel;
            IsActionSucceed = isSuccess;
        }

        public bool IsActionSucceed { get; }
        public string OldProductLabel { get; }
        public string NewProductLabel { get; }
    }
}
