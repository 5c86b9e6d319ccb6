/*
 * Holds two serialization shapes. DatosEmail is a data contract bundling a message, its addresses,
 * attachments and server login. ServidoresCorreo and ServidorCorreo are mapped by XmlSerializer to
 * a ServidoresCorreo root holding a servidores element of servidor items, whose values are
 * attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace dsCore.Tipos
{
    [Serializable]
    [DataContractAttribute()]
    public class DatosEmail
    {
        [DataMemberAttribute()]
        public string Mensaje { get; set; }
        
        [DataMemberAttribute()]
        public string Asunto { get; set; }

        [DataMemberAttribute()]
        public string De { get; set; }

        [DataMemberAttribute()]
        public string Para { get; set; }
        
        /// <summary>
        /// ArrayList is untyped, so nothing here fixes what an attachment element is.
        /// </summary>
        [DataMemberAttribute()]
        public ArrayList Adjuntos { get; set; }

        [DataMemberAttribute()]
        public string Usuario { get; set; }
        
        [DataMemberAttribute()]
        public string Password { get; set; }

        /// <summary>
        /// Typed as ServidorEmail, not as the XML-mapped ServidorCorreo below.
        /// </summary>
        [DataMemberAttribute()]
        public ServidorEmail ServidorCorreo { get; set; }

        [DataMemberAttribute()]
        public string Smtp { get; set; }

        [DataMemberAttribute()]
        public Int32 Puerto { get; set; }
    }

    [XmlRoot("ServidoresCorreo")]
    public class ServidoresCorreo
    {
        [XmlArray("servidores"),
           XmlArrayItem("servidor", typeof(ServidorCorreo))]
        public List<ServidorCorreo> servidores;

        public ServidoresCorreo()
        {
            // Created up front so a document without a servidores element still deserializes to an
            // empty list, not null.
            servidores = new List<ServidorCorreo>(); 

        }

    }
    [XmlRoot("servidor")]
    public class ServidorCorreo
    {
        [XmlAttribute("nombre")]
        public string Nombre { get; set; }
        [XmlAttribute("usuario")]
        public string Usuario { get; set; }
        [XmlAttribute("password")]
        public string Password { get; set; }
        /// <summary>
        /// Stored as strings, so callers must parse the port and the default flag; an absent
        /// attribute leaves null.
        /// </summary>
        [XmlAttribute("puerto")]
        public string Puerto { get; set; }
        [XmlAttribute("predeterminado")]
        public string Predeterminado { get; set; }
    }
}
