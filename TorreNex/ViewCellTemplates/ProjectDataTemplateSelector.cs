using System;

using Xamarin.Forms;
using TorreNex.Models;

namespace TorreNex.ViewCellTemplates
{
    /// <summary>
    /// Chooses the recon layout for survey items, the layout with Edit for asset projects and the
    /// standard layout for everything else.
    /// </summary>
    public class ProjectDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ValidStandardTemplate { get; set; }

        public DataTemplate ValidReconTemplate { get; set; }

        public DataTemplate ValidAssetTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // This is true only when item is an ElementReconProject; otherwise the cast yields
            // null and the asset check below decides.
            if (item.Equals(item as ElementReconProject))
                return ValidReconTemplate;
            if (item is AssetProject)
                return ValidAssetTemplate;

            return ValidStandardTemplate;
        }
    }
}
