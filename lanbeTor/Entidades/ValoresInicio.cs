/*
 * Declares a data contract made mostly of string values, each tagged with an empty marker
 * attribute, and two helper types. Reflection can use the marker to tell the tagged strings apart
 * from the untagged members: a Guid, four OG strings and two lists. AtributoInicio is a plain
 * name/value string pair and is not a data contract. Nothing in these types checks or formats the
 * values.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace lanbeTor.Entidades
{
    /// <summary>
    /// Marker with no members; with no AttributeUsage it may be applied to any target once, and it
    /// is inherited.
    /// </summary>
    public class EstiloCssAttribute : Attribute
    {
        
    }

    /// <summary>
    /// Name/value pair of strings with no serialization attributes.
    /// </summary>
    public class AtributoInicio
    {
        public string Nombre { get; set; }
        public string Valor { get; set; }
    }
    
    /// <summary>
    /// Unlike the other entities it has only the data contract attribute, not Serializable.
    /// </summary>
    [DataContractAttribute]
    public class ValoresInicio
    {

        /// <summary>
        /// Every string property tagged EstiloCss is picked out by that marker; only the four OG
        /// strings lack it.
        /// </summary>
        [DataMember]
        [EstiloCss]
        public string BtnBackground { get; set; }
        [DataMember]
        [EstiloCss]
        public string BtnColor { get; set; }
        [DataMember]
        [EstiloCss]
        public string BtnColorBorder { get; set; }
        [DataMember]
        [EstiloCss]
        public string CardBackgroundHeader { get; set; }
        [DataMember]
        [EstiloCss]
        public string FontSize { get; set; }
        [DataMember]
        [EstiloCss]
        public string FondoInicio { get; set; }
        [DataMember]
        [EstiloCss]
        public string LogoInicio { get; set; }
        /// <summary>
        /// Tagged like the style values even though it carries a company name, so anything
        /// selecting by the marker includes it.
        /// </summary>
        [DataMember]
        [EstiloCss]
        public string NombreEmpresa { get; set; }
        [DataMember]
        [EstiloCss]
        public string LogoIcono { get; set; }
        [DataMember]
        [EstiloCss]
        public string FondoNav { get; set; }
        [DataMember]
        [EstiloCss]
        public string ColorFont { get; set; }
        [DataMember]
        [EstiloCss]
        public string LogoFondoPantalla { get; set; }
        [DataMember]
        [EstiloCss]
        public string CardBorder { get; set; }
        [DataMember]
        [EstiloCss]
        public string CardTextHeader { get; set; }
        [DataMember]
        [EstiloCss]
        public string CardTextColor { get; set; }
        [DataMember]
        [EstiloCss]
        public string CardBorderInterior { get;  set; }
        [DataMember]
        [EstiloCss]
        public string CardH2Color { get;  set; }
        [DataMember]
        [EstiloCss]
        public string CalendTextColor { get;  set; }
        [DataMember]
        [EstiloCss]
        public string Border { get;  set; }
        /// <summary>
        /// Untagged, so code that selects members by EstiloCss skips it.
        /// </summary>
        [DataMember]
        public Guid FolderDocs { get; set; }
        /// <summary>
        /// The OG strings are untagged; each shares its name stem with a tagged logo or background
        /// property.
        /// </summary>
        [DataMember]
        public string LogoFondoPantallaOG { get; set; }
        [DataMember]
        public string LogoInicioOG { get; set; }
        [DataMember]
        public string LogoIconoOG { get; set; }
        [DataMember]
        public string FondoInicioOG { get; set; }

        /// <summary>
        /// The two header login colors are tagged like the other style strings.
        /// </summary>
        [DataMember]
        [EstiloCss]
        public string HeaderLoginColor1 { get; set; }
        [DataMember]
        [EstiloCss]
        public string HeaderLoginColor2 { get; set; }

        [DataMember]
        [EstiloCss]
        public string BtnBackgroundInicio { get; set; }
        [DataMember]
        [EstiloCss]
        public string BtnColorInicio { get; set; }
        [DataMember]
        [EstiloCss]
        public string BtnBackgroundCancelar { get; set; }
        [DataMember]
        [EstiloCss]
        public string BtnColorCancelar { get; set; }
        [DataMember]
        [EstiloCss]
        public string BtnColorBorderCancelar { get; set; }
        [DataMember]
        [EstiloCss]
        public string FondoNavSup { get; set; }
        [DataMember]
        [EstiloCss]
        public string ColorFontSup { get; set; }       

        /// <summary>
        /// No initializer, so both lists are null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public List<Empresa> Empresas { get; set; }

        [DataMember]
        public List<Operacion> Operaciones { get; set; }
    }
}
