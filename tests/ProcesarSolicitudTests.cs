/*
 * Drives the request endpoint end to end over HTTP on the shared host. Datos builds the people, a
 * request type and a first request, and each test then changes that request's state or attaches
 * files to it. Results are checked three ways: in the returned entity, in the JSON records under
 * the mail and whatsapp folders, and in where files end up on disk. Names get a random suffix and
 * the type gets a random role, so address-based mail filtering only sees this test's messages even
 * though the database and record folders are shared.
 */
using dsCore.Tipos;
using lanbeTor.Entidades;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    /// <summary>
    /// Every class in the "programa" collection gets the same Programa instance, and xUnit does not
    /// run those classes in parallel, so the configuration changes made by one test cannot overlap
    /// another.
    /// </summary>
    [Collection("programa")]
    public class ProcesarSolicitudTests
    {
        private readonly Programa _p;
        public ProcesarSolicitudTests(Programa p) { _p = p; }

        /// <summary>
        /// Email and Telefono are both built from n, which lets Mails match an employee by address
        /// and lets the WhatsApp check build the number from Telefono; Roles is a comma-separated
        /// list.
        /// </summary>
        private async Task<Empleado> Emp(string n, string roles = "", int sup = 0) => Programa.Ok<Empleado>(await _p.Post("/Empleados/ProcesarEmpleado",
            new { IdUsuario = Guid.NewGuid(), Nombre = n, Apellido1 = "Ruiz", Apellido2 = "Gil", Email = n + "@h10.local", Telefono = n, Roles = roles, Supervisor = sup, TipoTrans = 1 }));

        // Requester E whose supervisor is S, approver A holding the type's (unique) role, outsider O, and a new request of E.
        private async Task<(Empleado E, Empleado A, Empleado S, Empleado O, TipoSolicitud T, Solicitud Sol)> Datos()
        {
            // The first eight hex characters of a GUID make the names and the type description
            // unique for this run.
            string u = Guid.NewGuid().ToString("N")[..8];
            // A random role above one million is held by the approver alone; the outsider has only
            // role 3, so any mail it receives would mean the role was matched wrongly.
            int rol = new Random().Next(1_000_000, int.MaxValue);
            var a = await Emp("Ana" + u, "3," + rol);
            var s = await Emp("Sara" + u);
            var o = await Emp("Otto" + u, "3");
            // The requester is created after the supervisor because its Supervisor field needs the
            // supervisor's new id.
            var e = await Emp("Eva" + u, "", s.IDEmpleado);
            // The type sets Supervisor, EmailInformativo and one verification, which the new
            // request is expected to copy (checked in the first test).
            var t = Programa.Ok<TipoSolicitud>(await _p.Post("/TiposSolicitud/ProcesarTipoSolicitud", new { Descripcion = "Vacaciones" + u,
                IdRol = rol, Supervisor = true, EmailInformativo = true, NVerificaciones = 1, Activo = true, TipoTrans = 1 }));
            // The request is created last, once the type and every person it refers to already
            // exist.
            return (e, a, s, o, t, await Nueva(e, t));
        }

        /// <summary>
        /// The description holds &amp;, &lt; and &gt; so the tests can check that mail bodies
        /// HTML-escape it, and Dias = 5 is the number that shows up as "5dias" in the body.
        /// </summary>
        private Task<Solicitud> Nueva(Empleado e, TipoSolicitud t) => Procesar(new Solicitud { IdTipoSolicitud = t.IDTipoSolicitud,
            IdEmpleado = e.IDEmpleado, Descripcion = "Viaje & <familia>", FechaInicio = new DateTime(2026, 12, 14), FechaFin = new DateTime(2026, 12, 18),
            Dias = 5, TipoTrans = TTipoTransaccion.Insercion });

        /// <summary>
        /// Ok fails the test with the status and body whenever the POST is not answered with 200.
        /// </summary>
        private async Task<Solicitud> Procesar(Solicitud s) => Programa.Ok<Solicitud>(await _p.Post("/Solicitud/ProcesarSolicitud", s));
        /// <summary>
        /// Registros returns records in file-name order, so this list keeps that order, which the
        /// two-subject check relies on.
        /// </summary>
        private static JObject[] Mails(Empleado e) => Programa.Registros("mail").Where(m => m["to"].Any(x => (string)x == e.Email)).ToArray();
        /// <summary>
        /// The full name joins the first name with the two fixed surnames that Emp always sends.
        /// </summary>
        private static string Nombre(Empleado e) => e.Nombre + " Ruiz Gil";

        [Fact]
        public async Task Nueva_solicitud_toma_rol_y_supervisor_y_avisa_a_los_dos()
        {
            var (e, a, s, o, t, sol) = await Datos();
            // A positive id shows the insert stored the row.
            Assert.True(sol.IDSolicitud > 0);
            // On insert the state becomes "P", and the role, supervisor, verification count and
            // informative flag come from the type and the requester.
            Assert.Equal(("P", t.IdRol, s.IDEmpleado, 1, true, "Viaje & <familia>"),
                (sol.Estado, sol.IdRol, sol.IdSupervisor, sol.NVerificaciones, sol.EmailInformativo, sol.Descripcion));
            // The role holder and the supervisor should each receive exactly one mail, the
            // creation notice.
            foreach (var x in new[] { a, s })
            {
                var m = Assert.Single(Mails(x));
                Assert.Equal("Nueva solicitud de " + Nombre(e), (string)m["subject"]);
                Assert.Contains($"<p>Hola {x.Nombre}:</p><p>{Nombre(e)} ha hecho una solicitud de {t.Descripcion} el ", (string)m["body"]);
                // The stored description keeps the raw characters, while the mail body escapes & <
                // > as entities.
                Assert.Contains("durando 5dias</p><p>Viaje &amp; &lt;familia&gt;</p>", (string)m["body"]);
                // The verification link carries the request id and the recipient's IdUsuario, so
                // each approver gets a different link.
                Assert.Contains($"MainVerificar/{sol.IDSolicitud}/{x.IdUsuario}\"", (string)m["body"]);
            }
            Assert.Empty(Mails(e));
            Assert.Empty(Mails(o));
        }

        [Fact]
        public async Task Aceptar_o_rechazar_avisa_al_solicitante()
        {
            var (e, _, s, _, t, sol) = await Datos();
            // A second request is used for the rejection path, so both outcomes are tested on one
            // requester.
            var sol2 = await Nueva(e, t);
            // State F together with the supervisor's id in IdVerificados is the acceptance, sent
            // as a modification.
            sol.Estado = "F"; sol.IdVerificados = s.IDEmpleado.ToString(); sol.Verificaciones = 1; sol.TipoTrans = TTipoTransaccion.Modificacion;
            Assert.Equal("F", (await Procesar(sol)).Estado);
            // Reading the request back shows IdVerificados was saved, not just echoed in the
            // response.
            Assert.Equal(s.IDEmpleado.ToString(), Programa.Ok<Solicitud>(await _p.Get("/Solicitud/LeerSolicitudXId?idSolicitud=" + sol.IDSolicitud)).IdVerificados);
            sol2.Estado = "R"; sol2.RazonDenegado = "Falta \"<gente>\""; sol2.TipoTrans = TTipoTransaccion.Modificacion;
            // WhatsApp sending is turned on in the configuration table only around the rejection,
            // and the finally block turns it off again so later tests in the collection send
            // nothing.
            _p.Sql("UPDATE RRHH.Configuracion SET EnviarWhatsapp = 1, TokenWhatsapp = 'tokR', IdTelWhatsapp = '555r'");
            try
            {
                Assert.Equal("Falta \"<gente>\"", (await Procesar(sol2)).RazonDenegado);
            }
            finally
            {
                _p.Sql("UPDATE RRHH.Configuracion SET EnviarWhatsapp = 0, TokenWhatsapp = '', IdTelWhatsapp = ''");
            }
            // Exactly one WhatsApp record goes to the requester, found by "+34" followed by the
            // Telefono that Emp set.
            var w = Assert.Single(Programa.Registros("whatsapp"), x => (string)x["body"]["to"] == "+34" + e.Telefono);
            // In the template's fourth parameter the reason is raw text, whereas the mail body
            // below carries it escaped.
            Assert.Equal("rechazada por la razon: Falta \"<gente>\"", (string)w["body"]["template"]["components"][0]["parameters"][3]["text"]);
            var m = Mails(e);
            // The requester receives one mail per decision, in the order the decisions were sent.
            Assert.Equal(new[] { "Tu solicitud ha sido validada", "Tu solicitud ha sido rechazada" }, m.Select(x => (string)x["subject"]));
            Assert.Matches($"^<p>Hola {e.Nombre}:</p><p>Tu solicitud de {t.Descripcion} del .* ha Sido validada.</p>$", (string)m[0]["body"]);
            Assert.EndsWith("ha Sido rechazada por la siguiente razon: Falta &quot;&lt;gente&gt;&quot;.</p>", (string)m[1]["body"]);
        }

        [Fact]
        public async Task Marcar_como_vista_avisa_al_solicitante_de_quien_la_vio()
        {
            var (e, a, _, _, _, sol) = await Datos();
            sol.Estado = "I"; sol.IdVerificados = a.IDEmpleado.ToString(); sol.TipoTrans = TTipoTransaccion.Modificacion;
            Assert.Equal("I", (await Procesar(sol)).Estado);
            var m = Assert.Single(Mails(e));
            // The subject names whoever is in IdVerificados, here the role approver.
            Assert.Equal("Tu solicitud ha sido confirmada como vista por " + Nombre(a), (string)m["subject"]);
            Assert.StartsWith($"<p>Hola {Nombre(e)}:</p>", (string)m["body"]);
        }

        [Fact]
        public async Task Cancelar_avisa_a_los_aprobadores_y_la_borra()
        {
            var (e, a, s, o, t, sol) = await Datos();
            // A delete answers with an empty request (id 0), and reading the id afterwards also
            // gives id 0.
            sol.TipoTrans = TTipoTransaccion.Borrado;
            Assert.Equal(0, (await Procesar(sol)).IDSolicitud);
            Assert.Equal(0, Programa.Ok<Solicitud>(await _p.Get("/Solicitud/LeerSolicitudXId?idSolicitud=" + sol.IDSolicitud)).IDSolicitud);
            foreach (var x in new[] { a, s })
                Assert.Contains($"<p>Hola {x.Nombre}:</p><p>{Nombre(e)} ha cancelado su solicitud de {t.Descripcion} del ", (string)Mails(x).Last()["body"]);
            Assert.Empty(Mails(e));
            Assert.Empty(Mails(o));
        }

        /// <summary>
        /// Paths are read from the same configuration section the app uses, so the test looks where
        /// the endpoints read and write.
        /// </summary>
        private string Ruta(string clave) => _p.Services.GetRequiredService<IConfiguration>()["Configuracion:" + clave];

        /// <summary>
        /// Creates a GUID-named folder under RutaTmp and writes each file with its own name as its
        /// content; the endpoints get only the folder name.
        /// </summary>
        private string Temporal(params string[] ficheros)
        {
            string dir = Path.Combine(Ruta("RutaTmp"), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            foreach (var f in ficheros) File.WriteAllText(Path.Combine(dir, f), f);
            return dir;
        }

        [Fact]
        public async Task Adjuntar_la_carpeta_temporal_guarda_documentos_e_imagenes()
        {
            var (_, _, _, _, _, sol) = await Datos();
            // The pdf name holds & and an accented letter to check that names and descriptions
            // keep them.
            string dir = Temporal("Baja & médica.pdf", "foto.png");
            var r = Programa.Ok<Solicitud>(await _p.Get($"/Solicitud/ProcesarDocumentosSoli?idSolicitud={sol.IDSolicitud}&folderDocs={Path.GetFileName(dir)}"));
            // Once processed, the temporary folder itself is removed.
            Assert.False(Directory.Exists(dir));
            var d = Assert.Single(r.Documentos);
            // The pdf becomes a document whose description is the name without its extension and
            // whose path is RutaDocumentos plus the saved name.
            Assert.Equal(("Baja & médica.pdf", "Baja & médica", Path.Combine(Ruta("RutaDocumentos"), d.DocSave)), (d.OriginalFN, d.Descripcion, d.FullPath));
            var i = Assert.Single(r.Imagenes);
            // The png becomes an image titled without its extension; its content proves it is the
            // same file after the move.
            Assert.Equal(("foto", Path.Combine(Ruta("RutaImagenes"), i.Url)), (i.Titulo, i.FullPath));
            Assert.Equal("foto.png", File.ReadAllText(i.FullPath));
        }

        [Fact]
        public async Task Adjuntar_especificos_solo_mueve_los_de_la_carpeta_temporal()
        {
            var (_, _, _, _, _, sol) = await Datos();
            // fuera sits two levels above the new folder, which puts it outside RutaTmp
            // altogether.
            string dir = Temporal("nomina.xlsx"), fuera = Path.Combine(dir, "..", "..", Guid.NewGuid() + ".pdf");
            File.WriteAllText(fuera, "x");
            // Of the three entries (one in the temp folder, one outside it, one with no path),
            // only the first turns into a document.
            var r = Programa.Ok<Solicitud>(await _p.Post("/Solicitud/ProcesarDocumentosSoliEspecificos?idSolicitud=" + sol.IDSolicitud,
                new[] { new DocuSoli { FullPath = Path.Combine(dir, "nomina.xlsx") }, new DocuSoli { FullPath = fuera }, new DocuSoli() }));
            Assert.Equal("nomina.xlsx", Assert.Single(r.Documentos).OriginalFN);
            Assert.Empty(r.Imagenes);
            // The file outside the temp folder is left where it was; the test deletes it itself.
            Assert.True(File.Exists(fuera));
            File.Delete(fuera);
        }

        [Fact]
        public async Task ProcesarDocumento_mueve_el_fichero_y_no_sale_de_la_carpeta_temporal()
        {
            string dir = Temporal("contrato.pdf"), g = Path.GetFileName(dir);
            // The saved name keeps the .pdf extension, and the file leaves the temp folder for
            // RutaDocumentos.
            var d = Programa.Ok<DocumentoSave>(await _p.Get($"/Usuario/ProcesarDocumento?original=contrato.pdf&TmpFolder={g}"));
            Assert.EndsWith(".pdf", d.DocSave);
            Assert.True(File.Exists(Path.Combine(Ruta("RutaDocumentos"), d.DocSave)));
            Assert.False(File.Exists(Path.Combine(dir, "contrato.pdf")));
            // A file named after the folder is placed in RutaTmp, where original=../g.pdf would
            // point.
            File.WriteAllText(Path.Combine(dir, "..", g + ".pdf"), "x");
            // A path that climbs out of the folder yields a null DocSave, and the target file
            // stays untouched.
            Assert.Null(Programa.Ok<DocumentoSave>(await _p.Get($"/Usuario/ProcesarDocumento?original=../{g}.pdf&TmpFolder={g}")).DocSave);
            File.WriteAllText(Path.Combine(dir, "otro.pdf"), "x");
            // With opcion=RutaTmp the call returns a null DocSave and leaves the file in the
            // folder.
            Assert.Null(Programa.Ok<DocumentoSave>(await _p.Get($"/Usuario/ProcesarDocumento?original=otro.pdf&TmpFolder={g}&opcion=RutaTmp")).DocSave);
            Assert.True(File.Exists(Path.Combine(dir, "otro.pdf")));
            Assert.True(File.Exists(Path.Combine(dir, "..", g + ".pdf")));
            File.Delete(Path.Combine(dir, "..", g + ".pdf"));
        }
    }
}
