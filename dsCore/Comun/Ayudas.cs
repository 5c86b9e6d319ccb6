using System.IO;
using System.Xml.Serialization;

namespace dsCore.Comun
{
    public static class Ayudas
    {
        /// <summary>
        /// Texto XML del objeto tal como lo escribe XmlSerializer (cabecera utf-16, un elemento
        /// por propiedad pública); los procedimientos *_Procesar lo leen.
        /// </summary>
        public static string SerializarACadenaXML(object objeto)
        {
            using (StringWriter escritor = new StringWriter())
            {
                new XmlSerializer(objeto.GetType()).Serialize(escritor, objeto);
                return escritor.ToString();
            }
        }
    }
}
