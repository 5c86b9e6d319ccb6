/*
 * Converts between files, streams and byte arrays, and writes streams to disk, either to a given
 * path or under a generated Guid name. The synchronous wrappers over async methods block on
 * Result, so failures arrive wrapped in AggregateException. Every copy starts at the source
 * stream's current position, so a stream already read must be rewound first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace dsCore.Tipos
{
    public static class Extensiones
    {
        public static Stream toStream(this FileInfo fileInfo)
        {
            // Opened read-only with FileShare.Read; the caller must dispose the returned stream.
            return new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public static void toSalvarEnDisco(this Stream ms, String filePath)
        {
            ms.toSalvarEnDisco(filePath, false);
        }

        public static void toSalvarEnDisco(this Stream ms, String filePath, bool sobreescribir)
        {
            // Throws unless overwriting is allowed; FileMode.Create then truncates any existing
            // file.
            if (File.Exists(filePath) && !sobreescribir)
            {
                throw new Exception("Archivo ya existente " + filePath);
            }
            using (FileStream outStream = new FileStream(filePath, FileMode.Create))
            {
                ms.CopyTo(outStream);
                outStream.Close();
            }
        }

        public static async Task<String> toSalvarEnDiscoAsync(this Stream ms, String uploadpath, String originalFileName)
        {
            var guid = Guid.NewGuid();
            // Joined by plain concatenation, so uploadpath needs its trailing separator: "files/"
            // with "scan.PDF" writes "files/<guid>.PDF" and returns only "<guid>.PDF".
            var filePath = uploadpath + guid.ToString() + Path.GetExtension(originalFileName);

            using (FileStream outStream = new FileStream(filePath, FileMode.Create))
            {
                await ms.CopyToAsync(outStream).ConfigureAwait(false);
                return guid.ToString() + Path.GetExtension(originalFileName);
            }
        }

        public static async Task toSalvarEnDiscoAsync(this Stream ms, String filePath)
        {
            using (FileStream outStream = new FileStream(filePath, FileMode.Create))
            {
                await ms.CopyToAsync(outStream);
                outStream.Close();
            }
        }

        public static String toSalvarEnDisco(this Stream ms, String uploadpath, String originalFileName)
        {
            return ms.toSalvarEnDiscoAsync(uploadpath, originalFileName).Result;
        }

        /// <summary>
        /// Reads from the input's current position to its end.
        /// </summary>
        public static byte[] toByteArray(this Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static Stream toStream(this byte[] array)
        {
            return new MemoryStream(array);
        }

        public static async Task<Stream> ObtenerStreamAsync(string path)
        {
            var ms = new MemoryStream();
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                await fileStream.CopyToAsync(ms).ConfigureAwait(false);
            }
            // Rewound so callers read from the first byte; the file is already closed, and the
            // caller owns the MemoryStream.
            ms.Position = 0;
            return ms;

        }

        public static Stream ObtenerStream(string path)
        {
            return ObtenerStreamAsync(path).Result;
        }
    }
}
