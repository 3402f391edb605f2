/*
 * Holds one Sessions row, its Id, user name and base URL, read and written by AgentDAL.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class Agent {

        public long Id { get; set; }

        public string UserName { get; set; }

        public string BaseUrl { get; set; }
    }
}
