/*
 * A registration record with public setters; through IRegistration only Registree and Poll are
 * implemented explicitly, as getters.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models {
    public class Registration : IRegistration {
        public long Id { get; set; }
        public long ResourceId { get; set; }
        public string Registree { get; set; }
        public long? Poll { get; set; }

        /// <summary>
        /// Both explicit members return the class properties, so either view reads the same values.
        /// </summary>
        string IRegistration.Registree { get { return this.Registree; } }
        long? IRegistration.Poll { get { return this.Poll; } }
    }
}
