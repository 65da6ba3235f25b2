/*
 * Builds a page that lists each element of a campaign project with its per-region quantities. The
 * constructor reads the project's elements and quantity rows, groups the quantities by element id,
 * and wraps each element with its list of region name and quantity pairs. A second pass then
 * creates one info template per wrapper, binds its controls to that wrapper, and appends it to the
 * campaignInfoContainer layout in element order. The page's own bindable properties raise
 * PropertyChanged by name, while its BindingContext is a separate view model built from the same
 * project.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.ViewCellTemplates;
using TorreNex.ViewModels;
namespace TorreNex.Views
{
    public partial class ViewCampaign : ContentPage, INotifyPropertyChanged
    {
        private List<CampaignViewWrapper> _campaignWrapper;

        private List<ElementSplit> _elementSplit;
        private CampaignProject _campaign;
        private List<CampaignElement> _elements;
        private List<RegionDetails> _regionDetails;

        public event PropertyChangedEventHandler PropertyChanged;
        public CampaignProject Campaign
        {
            get { return _campaign; }
            set
            {
                _campaign = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Campaign"));
                }
            }
        }

        public List<ElementSplit> ElementSplit
        {
            get { return _elementSplit; }
            set
            {
                _elementSplit = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ElementSplit"));
                }
            }
        }
        public List<CampaignElement> Elements
        {
            get { return _elements; }
            set
            {
                _elements = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Elements"));
                }
            }
        }
        /// <summary>
        /// The getter creates an empty list on first read, so the constructor can call Add without
        /// assigning the list first. Adding items does not raise PropertyChanged, because only the
        /// setter does.
        /// </summary>
        public List<CampaignViewWrapper> CampaignWrapper
        {
            get
            {
                if(_campaignWrapper == null)
                {
                    _campaignWrapper = new List<CampaignViewWrapper>();
                }
                return _campaignWrapper;
            }
            set
            {
                _campaignWrapper = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CampaignWrapper"));
                }
            }
        }
        public List<RegionDetails> Regions
        {
            get { return _regionDetails; }
            set
            {
                _regionDetails = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Regions"));
                }
            }
        }

        public ViewCampaign(CampaignProject project)
        {
            InitializeComponent();
           // The type name is qualified to tell the view model apart from this page class of the
           // same name.
           this.BindingContext = new ViewModels.ViewCampaign(project);
           
            // Campaign is set first because its id drives both database reads below.
            Campaign = project;

            List<CampaignElementQuantities> campaignQuantities = DBMethods.GetCampaignElementQuantities(Campaign.id);
            Elements = DBMethods.GetCampaignElements(Campaign.id);
           
            foreach (var item in Elements)
            {
                
                // FindAll returns an empty list when an element has no quantity rows, so that
                // element still gets a wrapper, just with no region entries.
                List<CampaignElementQuantities> nextCampaignQuantityResult = campaignQuantities.FindAll(e => e.campaignelementid == item.id);
                // A fresh list is assigned for each element so every wrapper keeps its own split
                // list. After the loop, the ElementSplit property holds only the last element's
                // list, and each assignment raises PropertyChanged again.
                ElementSplit = new List<ElementSplit>();
                foreach (var regionQuantity in nextCampaignQuantityResult)
                {
                    // One region lookup is made per quantity row, and its name is read directly.
                    // For example, element A with rows for two regions holding 3 and 5 gives A's
                    // wrapper two entries whose quantities are "3" and "5".
                    ElementSplit.Add(new ElementSplit
                        {
                            region = DBMethods.GetRegionByPk(regionQuantity.regionid).name,
                            quantity = regionQuantity.quantity.ToString()
                        });
                }
                CampaignWrapper.Add(
                        new CampaignViewWrapper
                        {
                            Element = item,
                            Regiondetails = ElementSplit
                        });
            }

            
            // Templates are added in the same order as Elements. Each template's BindingContext is
            // its wrapper, so the binding paths below resolve against CampaignViewWrapper, e.g.
            // "Element.name" reads the wrapped element's name.
            foreach (var wrapper in CampaignWrapper)
            {
                CampaignInfoTemplate nextCampaignInfo = new CampaignInfoTemplate();
                nextCampaignInfo.BindingContext = wrapper;                
                // The region list view draws its rows from the wrapper's Regiondetails, which is
                // the ElementSplit list built for that element.
                nextCampaignInfo.RegionInfoListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Regiondetails");
                nextCampaignInfo.ElementNameValue.SetBinding(Label.TextProperty, "Element.name");
                nextCampaignInfo.ElementImage.SetBinding(Image.SourceProperty, "Element.imagefilename");
                nextCampaignInfo.ElementPlacementGuideValue.SetBinding(Label.TextProperty, "Element.placementguidelines");
                campaignInfoContainer.Children.Add(nextCampaignInfo);
            }            
        }
    }
}
