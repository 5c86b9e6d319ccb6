/*
 * Data-contract class whose three properties are all DataMember: an int id, the Nombre string and
 * a TipoTrans.
 */
using dsCore.Tipos;
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class Equipo
    {

        [DataMember]
        public int IDEquipo { get; set; }

        [DataMember]
        public string Nombre { get; set; }

        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
