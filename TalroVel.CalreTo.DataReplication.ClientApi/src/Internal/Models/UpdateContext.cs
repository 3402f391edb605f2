/*
 * Per-update options; the sync timer passes Background = true.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class UpdateContext
    {
        public bool Background { get; set; }
        public UpdateContext()
        {
        }
    }
}
