/*
 * Data contract for a supplier with a company id and text fields for the delegation, activity,
 * type, Cif, trade name and supplier name, plus four more lines L1 to L4.
 */
using dsCore.Tipos;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [DataContract]
    public class ProveedorPedido
    {
        [DataMember]
        public int IDProveedor { get; set; }

        [DataMember]
        public int IdEmpresa { get; set; }

        [DataMember]
        public string Delegacion { get; set; }

        [DataMember]
        public string Actividad { get; set; }

        [DataMember]
        public string Tipo { get; set; }

        [DataMember]
        public string Cif { get; set; }

        [DataMember]
        public string NombreComercial { get; set; }

        [DataMember]
        public string Proveedor { get; set; }

        /// <summary>
        /// L1 to L4 are separate strings with no fixed meaning in this class; whatever fills them
        /// sets their content.
        /// </summary>
        [DataMember]
        public string L1 { get; set; }

        [DataMember]
        public string L2 { get; set; }

        [DataMember]
        public string L3 { get; set; }

        [DataMember]
        public string L4 { get; set; }
    }
}
