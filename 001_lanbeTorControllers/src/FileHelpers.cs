using dsCore.Tipos;
using System.IO;

namespace lanbeTor.Utiles
{
    public static class FileHelpers
    {
        /// <summary>
        /// Guarda el flujo en el directorio con un nombre nuevo (Guid + extensión) y lo devuelve.
        /// </summary>
        public static string SalvarEnDiscoConGuid(Stream stream, string directorio, string nombreOriginal) =>
            stream.toSalvarEnDisco(directorio, nombreOriginal);
    }
}
