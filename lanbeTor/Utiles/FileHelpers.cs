using dsCore.Tipos;
using System.IO;

namespace lanbeTor.Utiles
{
    public static class FileHelpers
    {
        /// <summary>
        /// Guarda el flujo dentro del directorio con un nombre nuevo (Guid + extensión) y lo devuelve.
        /// </summary>
        public static string SalvarEnDiscoConGuid(Stream stream, string directorio, string nombreOriginal) =>
            stream.toSalvarEnDisco(Path.TrimEndingDirectorySeparator(directorio) + Path.DirectorySeparatorChar, nombreOriginal);
    }
}
