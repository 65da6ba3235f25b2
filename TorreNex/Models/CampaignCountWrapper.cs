/*
 * Pairs a company with a project count; CompanyTemplate binds both fields.
 */
namespace TorreNex.Models
{
    public class CampaignCountWrapper
    {
        public Company Company { get; set; }

        public int ProjectCount { get; set; }
    }
}
