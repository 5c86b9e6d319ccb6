/*
 * Data-contract class in which every property is a DataMember, so a data-contract serializer
 * writes all six; the two bools default to false and the ids to zero.
 */
using System;
using System.Runtime.Serialization;
using dsCore.Tipos;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class DepartamentoExterno
    {
        [DataMember]
        public int IDDepartamentoExterno { get; set; }
        [DataMember]
        public int IdDepartamento { get; set; }
        [DataMember]
        public int IdEmpleado { get; set; }
        [DataMember]
        public bool Notificacion { get; set; }
        [DataMember]
        public bool Verificacion { get; set; }
        [DataMember]
        public TTipoTransaccion TipoTrans { get; set; }
    }
}
