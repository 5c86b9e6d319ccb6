/*
 * Four plain properties; the class has the DataContract and Serializable attributes, but no member
 * is marked DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class Mensaje
    {
        public int IDMensaje { get; set; }
        public int IdUsu { get; set; }
        public bool Sistema { get; set; }
        public string Contenido { get; set; }
    }
}
