using System.Collections.Generic;

namespace JaldeMex.BrandIdentity.Controls
{
    /// <summary>
    /// A node of the brand tree list: its children and its parent.
    /// </summary>
    public interface ITreeListViewModel
    {
        IEnumerable<ITreeListViewModel> Children { get; }

        ITreeListViewModel Parent { get; set; }
    }
}
