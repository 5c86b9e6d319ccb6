/*
 * Data contract for one report definition, plus OpcionInforme, which pairs a Type with an option
 * string and a description. Informe exposes IDInforme through an explicit IEntidadConId.Id, so
 * code working on that interface gets a nullable id while direct callers use IDInforme. Besides
 * title, location and copy count, it carries PDF signing settings: whether to sign, whether the
 * signature is visible, a page, the four floats EIIX, EIIY, ESDX and ESDY, and an image.
 */
using System;
using System.Runtime.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class Informe : IEntidadConId
    {
        [DataMemberAttribute()]
        public int IDInforme { get; set; }
        /// <summary>
        /// Nullable, so a report can be stored with neither IdEmpresa nor IdDelegacion.
        /// </summary>
        [DataMemberAttribute()]
        public int? IdEmpresa { get; set; }

        [DataMemberAttribute()]
        public int? IdDelegacion { get; set; }

        [DataMemberAttribute()]
        public String Opcion { get; set; }

        [DataMemberAttribute()]
        public String Titulo { get; set; }

        [DataMemberAttribute()]
        public String Ubicacion { get; set; }

        [DataMemberAttribute()]
        public String Localizacion { get; set; }

        /// <summary>
        /// A short, so the copy count tops out at 32767.
        /// </summary>
        [DataMemberAttribute()]
        public short NCopias { get; set; }

        [DataMemberAttribute()]
        public String TextoAsociado { get; set; }

        [DataMemberAttribute()]
        public bool FirmarPdf { get; set; }

        [DataMemberAttribute()]
        public bool FirmaVisible { get; set; }

        [DataMemberAttribute()]
        public String PagFirma { get; set; }

        [DataMemberAttribute()]
        public int Pag { get; set; }

        [DataMemberAttribute()]
        public float EIIX { get; set; }

        [DataMemberAttribute()]
        public float EIIY { get; set; }

        [DataMemberAttribute()]
        public float ESDX { get; set; }

        [DataMemberAttribute()]
        public float ESDY { get; set; }

        [DataMemberAttribute()]
        public String ImgFirma { get; set; }

        [DataMemberAttribute()]
        public String Origen { get; set; }

        [DataMemberAttribute()]
        public String Modulo { get; set; }

        [DataMemberAttribute()]
        public byte[] TS { get; set; }

        [DataMemberAttribute()]
        public TTipoTransaccion TipoTrans { get; set; }

        /// <summary>
        /// Explicit, so it is visible only through an IEntidadConId reference; it is never null,
        /// since IDInforme is an int.
        /// </summary>
        int? IEntidadConId.Id { get { return IDInforme; } }
    }

    [Serializable]
    [DataContractAttribute()]
    public class OpcionInforme
    {
        [DataMemberAttribute()]
        public Type Tipo { get; set; }
        [DataMemberAttribute()]
        public String Opcion { get; set; }
        [DataMemberAttribute()]
        public String Descripcion { get; set; }
    }
}
