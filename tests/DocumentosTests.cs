/*
 * Integration tests for external documents, downloadable update files and PDF reports. Subir
 * uploads a document as a two-part multipart form (JSON metadata plus file content) and returns
 * the new id. The tests then list, download and delete through the same endpoints, checking files
 * on disk in folders read from the app's IConfiguration. Each download test also checks that a
 * path reaching outside the configured folder is refused.
 */
using dsCore.Tipos;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class DocumentosTests
    {
        private readonly Programa _p;
        public DocumentosTests(Programa p) { _p = p; }

        private async Task<int> Subir(DocumentoExt doc, string contenido)
        {
            // Part "f0" carries the serialized DocumentoExt and part "f1" the content, using
            // doc.Documento as its file name.
            var form = new MultipartFormDataContent
            {
                { new StringContent(JsonConvert.SerializeObject(doc)), "f0", "doc.json" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes(contenido)), "f1", doc.Documento }
            };
            var r = await _p.CreateClient().PostAsync("/Comun/SalvarDocuExt", form);
            // The new document's id comes back in the JSON field "identidad".
            return (int)Programa.Ok<Newtonsoft.Json.Linq.JObject>((r.StatusCode, await r.Content.ReadAsStringAsync()))["identidad"];
        }

        [Fact]
        public async Task Documentos_se_suben_listan_descargan_y_borran()
        {
            // A random IdOrigen keeps this test's listing free of documents uploaded by other
            // runs.
            int origen = new Random().Next(100000, 900000);
            await Subir(new DocumentoExt { Descripcion = "Contrato", Documento = "contrato.txt", Origen = "Empleado", IdOrigen = origen, TipoTrans = TTipoTransaccion.consultar }, "texto del contrato");
            int id = await Subir(new DocumentoExt { Descripcion = "Nómina", Documento = "nomina.txt", Origen = "Empleado", IdOrigen = origen, ArcSus = true, TipoTrans = TTipoTransaccion.Insercion }, "texto de la nómina");

            var docs = Programa.Ok<List<DocumentoExt>>(await _p.Get($"/Comun/LeerDocumentosExternos?origen=Empleado&idOrigen={origen}"));
            // Both uploads are listed, contrato.txt first, even though the first was sent with
            // TipoTrans consultar.
            Assert.Equal(new[] { "contrato.txt", "nomina.txt" }, docs.Select(d => d.Documento));
            DocumentoExt nomina = docs.Single(d => d.IDDocumentoExt == id);
            // Downloads go by DocSave, the stored file name, not by the original Documento name.
            Assert.Equal("texto de la nómina", (await _p.Get("/Comun/DescargarDoc?documento=" + nomina.DocSave)).Texto);
            // A relative path that climbs out of the documents folder gets the "Archivo no
            // encontrado" text instead of the file.
            Assert.Equal("Archivo no encontrado", (await _p.Get("/Comun/DescargarDoc?documento=../appsettings.json")).Texto);

            // BorrarDocumento answers "1", removes the stored file under PathDocExt and leaves
            // only the contract in the listing.
            Assert.Equal("1", (await _p.Get("/Comun/BorrarDocumento?idDocumento=" + id)).Texto);
            string carpeta = _p.Services.GetRequiredService<IConfiguration>()["Configuracion:PathDocExt"];
            Assert.False(File.Exists(Path.Combine(carpeta, nomina.DocSave)));
            Assert.Single(Programa.Ok<List<DocumentoExt>>(await _p.Get($"/Comun/LeerDocumentosExternos?origen=Empleado&idOrigen={origen}")));
        }

        [Fact]
        public async Task DescargarAct_sirve_la_carpeta_por_defecto_u_otra_y_nada_fuera_de_la_raiz()
        {
            IConfiguration conf = _p.Services.GetRequiredService<IConfiguration>();
            // The same file name is written with different contents into the default folder
            // (UbicaActDef) and into beta, so the body shows which folder was served.
            string raiz = conf["Configuracion:PathAct"], nombre = Guid.NewGuid() + ".txt";
            Directory.CreateDirectory(raiz + conf["Configuracion:UbicaActDef"]);
            Directory.CreateDirectory(raiz + "beta");
            File.WriteAllText(Path.Combine(raiz + conf["Configuracion:UbicaActDef"], nombre), "estable");
            File.WriteAllText(Path.Combine(raiz + "beta", nombre), "beta");

            Assert.Equal("estable", (await _p.Get("/Comun/DescargarAct?filename=" + nombre)).Texto);
            Assert.Equal("beta", (await _p.Get($"/Comun/DescargarAct?filename={nombre}&ubicacionAct=beta")).Texto);
            // An ubicacionAct of "../../" would leave the PathAct root and is answered with
            // "Archivo no encontrado".
            Assert.Equal("Archivo no encontrado", (await _p.Get($"/Comun/DescargarAct?filename={nombre}&ubicacionAct=../../")).Texto);
            // A missing file inside the root gives 409 with a dsError header rather than the
            // not-found text.
            var falta = await _p.CreateClient().GetAsync("/Comun/DescargarAct?filename=no-existe.txt");
            Assert.Equal(HttpStatusCode.Conflict, falta.StatusCode);
            Assert.True(falta.Headers.Contains("dsError"));
        }

        [Fact]
        public async Task Informes_en_pdf_con_los_datos_dados()
        {
            // The rows are posted as a JSON array. Latin1 maps each byte to one character, so the
            // PDF header and the uncompressed report text can be searched as a string.
            var tiempos = new[] { new { IdEmpleado = 5, Fecha = new DateTime(2026, 12, 1), Horario = "08:00-15:00" } };
            var r = await _p.CreateClient().PostAsync("/Docus/VisualizarConsultaTiemposEmpleado",
                new StringContent(JsonConvert.SerializeObject(tiempos), Encoding.UTF8, "application/json"));
            string pdf = Encoding.Latin1.GetString(await r.Content.ReadAsByteArrayAsync());
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Horario: 08:00-15:00", pdf);

            // Report TE with id 1 has no data and renders "Sin datos".
            Assert.Contains("Sin datos", (await _p.Get("/Docus/VisualizarDocumento?id=1&impreso=TE")).Texto);
            // ObtenerPathDocumento answers a Guid, which is the report's file name under
            // destinoInformes with ".pdf" added.
            Assert.True(Guid.TryParse((await _p.Get("/Docus/ObtenerPathDocumento?id=1&impreso=TE")).Texto, out Guid nombre));
            string destino = _p.Services.GetRequiredService<IConfiguration>()["Impresion:destinoInformes"];
            Assert.StartsWith("%PDF", (await _p.Get("/Docus/GetInforme?path=" + destino + nombre + ".pdf")).Texto);
            // A copy of the same PDF one folder above destinoInformes is refused with 409, then
            // removed.
            string fuera = Path.Combine(destino, "..", nombre + ".pdf");
            File.Copy(destino + nombre + ".pdf", fuera);
            Assert.Equal(HttpStatusCode.Conflict, (await _p.Get("/Docus/GetInforme?path=" + fuera)).Estado);
            File.Delete(fuera);
            // An unknown report code is answered with 409.
            Assert.Equal(HttpStatusCode.Conflict, (await _p.Get("/Docus/VisualizarDocumento?id=1&impreso=XX")).Estado);

            var foto = await _p.CreateClient().GetAsync("/Docus/GetPicture1");
            Assert.Equal("image/jpeg", foto.Content.Headers.ContentType.MediaType);
        }
    }
}
