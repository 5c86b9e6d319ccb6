/*
 * Integration tests for creating, deleting and correcting absences, checking how each operation
 * moves days between the pending and used counters of an employee's balances. They also check
 * which mail and WhatsApp notices each operation records. Datos builds fresh data for each test;
 * Aus builds the Ausencia to post, and the same CrearAusencia route inserts or deletes according
 * to its TipoTrans. Saldo reads a balance back as (pending, used), and Mails and Whatsapps filter
 * the captured notice records down to one employee.
 */
using dsCore.Tipos;
using lanbeTor.Entidades;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class CrearAusenciaTests
    {
        private readonly Programa _p;
        public CrearAusenciaTests(Programa p) { _p = p; }

        /// <summary>
        /// Default start and end dates for Aus; the tests pass the matching day count, three,
        /// separately as the dias query value.
        /// </summary>
        private static readonly DateTime Ini = new DateTime(2026, 12, 21), Fin = new DateTime(2026, 12, 23);

        /// <summary>
        /// The random 8-character suffix keeps each type's Descripcion distinct, so expected notice
        /// texts can name it; Whatsapp is set on the type even when the settings have sending off.
        /// </summary>
        private async Task<TipoAusencia> Tipo(bool comunicable) => Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia",
            new { Descripcion = "Vacaciones " + Guid.NewGuid().ToString("N")[..8], Comunicable = comunicable, Whatsapp = true, Activo = true, TipoTrans = 1 }));

        // An employee with a unique mail and phone, an absence type and one balance of 22 days per IdPeriodo given.
        private async Task<(Empleado E, TipoAusencia T, int[] Dias)> Datos(bool comunicable, params int[] periodos)
        {
            // The eight hex characters make the name and email unique; the phone is "6" plus eight
            // random digits, and Whatsapps later matches it with a "+34" prefix.
            string u = Guid.NewGuid().ToString("N")[..8];
            var e = Programa.Ok<Empleado>(await _p.Post("/Empleados/ProcesarEmpleado", new { Nombre = "Ana" + u, Apellido1 = "Ruiz",
                Apellido2 = "Gil", Email = u + "@h8.local", Telefono = "6" + new Random().Next(10000000, 99999999), TipoTrans = 1 }));
            var t = await Tipo(comunicable);
            // dias[i] holds the IDDiaEmpleado created for periodos[i], in the same order, so
            // Datos(false, 1, 2) gives d[0] for period 1 and d[1] for period 2.
            var dias = new int[periodos.Length];
            for (int i = 0; i < periodos.Length; i++)
                dias[i] = Programa.Ok<DiaEmpleado>(await _p.Post("/DiasEmpleado/ProcesarDiaEmpleado", new { IdTipo = t.IDTipoAusencia,
                    IdEmpleado = e.IDEmpleado, IdPeriodo = periodos[i], DiasMax = 22, TipoTrans = 1 })).IDDiaEmpleado;
            return (e, t, dias);
        }

        /// <summary>
        /// id stays 0 for an insert, while deletes and corrections pass the existing IDAusencia;
        /// ini and fin fall back to Ini and Fin.
        /// </summary>
        private Ausencia Aus(Empleado e, TipoAusencia t, TTipoTransaccion tt, int id = 0, DateTime? ini = null, DateTime? fin = null) =>
            new Ausencia { IDAusencia = id, IdEmpleado = e.IDEmpleado, IdTipoAusencia = t.IDTipoAusencia, Estado = "A",
                FechaIni = ini ?? Ini, FechaFin = fin ?? Fin, TipoTrans = tt };

        private async Task<(int Pend, int Usados)> Saldo(int id)
        {
            var d = Programa.Ok<DiaEmpleado>(await _p.Get("/DiasEmpleado/LeerDiaEmpleadoXId?idDiaEmpleado=" + id));
            return (d.DiasPend, d.DiasUsados);
        }

        /// <summary>
        /// Registros accumulates notices from every test, so matching on this employee's unique
        /// address (any entry in "to") or phone keeps other tests' records out.
        /// </summary>
        private static JObject[] Mails(Empleado e) => Programa.Registros("mail").Where(m => m["to"].Any(x => (string)x == e.Email)).ToArray();
        /// <summary>
        /// The captured record stores the destination in body.to with the "+34" prefix added to the
        /// stored Telefono.
        /// </summary>
        private static JObject[] Whatsapps(Empleado e) =>
            Programa.Registros("whatsapp").Where(w => (string)w["body"]["to"] == "+34" + e.Telefono).ToArray();

        /// <summary>
        /// Expected HTML body of a notice: comen is the sentence start before the type description,
        /// and ini and fin are month/day/year strings.
        /// </summary>
        private static string Cuerpo(Empleado e, string comen, TipoAusencia t, string ini, string fin) =>
            $"<p>Hola {e.Nombre}:</p><p>{comen}{t.Descripcion}, del {ini} al {fin}.</p>";

        [Fact]
        public async Task CrearAusencia_reserva_los_dias_y_al_borrarla_los_devuelve_con_aviso_por_mail()
        {
            var (e, t, d) = await Datos(true, 0);
            // Reserves three days on balance d[0]: 22 pending and 0 used become 19 pending and 3
            // used, as checked next.
            var a = Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CrearAusencia?idDia={d[0]}&dias=3", Aus(e, t, TTipoTransaccion.Insercion)));
            Assert.True(a.IDAusencia > 0);
            Assert.Equal((e.IDEmpleado, Ini, Fin), (a.IdEmpleado, a.FechaIni, a.FechaFin));
            Assert.Equal((19, 3), await Saldo(d[0]));
            Assert.Equal(a.IDAusencia, Programa.Ok<Ausencia>(await _p.Get("/Ausencias/LeerAusenciaXId?idAusencia=" + a.IDAusencia)).IDAusencia);

            // Posting to the same route with Borrado and the existing id deletes the absence and
            // gives the three days back to (22, 0); reading the id afterwards yields an Ausencia
            // with IDAusencia 0.
            Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CrearAusencia?idDia={d[0]}&dias=3", Aus(e, t, TTipoTransaccion.Borrado, a.IDAusencia)));
            Assert.Equal((22, 0), await Saldo(d[0]));
            Assert.Equal(0, Programa.Ok<Ausencia>(await _p.Get("/Ausencias/LeerAusenciaXId?idAusencia=" + a.IDAusencia)).IDAusencia);

            var m = Mails(e);
            // Notices are recorded in the order of the operations: creation first, then deletion.
            Assert.Equal(new[] { "Nueva ausencia", "Ausencia Eliminada" }, m.Select(x => (string)x["subject"]));
            Assert.Equal(Cuerpo(e, "Se te ha asignado una ausencia del tipo ", t, "12/21/2026", "12/23/2026"), (string)m[0]["body"]);
            Assert.Equal(Cuerpo(e, "Se te ha eliminado tu ausencia del tipo ", t, "12/21/2026", "12/23/2026"), (string)m[1]["body"]);
            Assert.Empty(Whatsapps(e)); // the type has Whatsapp, but the settings have it off
        }

        [Fact]
        public async Task CrearAusencia2_reparte_los_dias_entre_dos_saldos_y_sin_Comunicable_no_manda_mail()
        {
            var (e, t, d) = await Datos(false, 1, 2);
            // CrearAusencia2 splits one absence across two balances: 2 days from d[0] give (20, 2)
            // and 3 days from d[1] give (19, 3). The same query with Borrado returns both amounts.
            string q = $"/Ausencias/CrearAusencia2?idDia={d[0]}&dias=2&idDia2={d[1]}&dias2=3";
            var a = Programa.Ok<Ausencia>(await _p.Post(q, Aus(e, t, TTipoTransaccion.Insercion)));
            Assert.Equal((20, 2), await Saldo(d[0]));
            Assert.Equal((19, 3), await Saldo(d[1]));

            Programa.Ok<Ausencia>(await _p.Post(q, Aus(e, t, TTipoTransaccion.Borrado, a.IDAusencia)));
            Assert.Equal((22, 0), await Saldo(d[0]));
            Assert.Equal((22, 0), await Saldo(d[1]));
            // The type was created with Comunicable false, so neither operation produced a mail.
            Assert.Empty(Mails(e));
        }

        [Fact]
        public async Task Borrar_o_corregir_una_ausencia_que_no_esta_no_mueve_dias()
        {
            var (e, t, d) = await Datos(false, 0);
            var a = Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CrearAusencia?idDia={d[0]}&dias=3", Aus(e, t, TTipoTransaccion.Insercion)));
            // The second delete targets an absence that is already gone and must not credit the
            // days again, so the balance stays at (22, 0) instead of rising to 25 pending.
            for (int i = 0; i < 2; i++)
                Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CrearAusencia?idDia={d[0]}&dias=3", Aus(e, t, TTipoTransaccion.Borrado, a.IDAusencia)));
            Assert.Equal((22, 0), await Saldo(d[0]));

            // A correction of the deleted absence would return 3 days and take 4 if it acted; the
            // balance stays at (22, 0).
            Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CorregirDias?idDia={d[0]}&dias=4&idDiaEdit={d[0]}&diasEdit=3" +
                $"&fechaIni=2026-12-21&fechaFin=2026-12-23&desc={t.Descripcion}", Aus(e, t, TTipoTransaccion.Modificacion, a.IDAusencia)));
            Assert.Equal((22, 0), await Saldo(d[0]));
        }

        [Fact]
        public async Task CorregirDias_devuelve_los_dias_viejos_reserva_los_nuevos_y_avisa_por_mail_y_WhatsApp()
        {
            var (e, viejo, d) = await Datos(true, 0);
            // A second type, so the correction changes both the dates and the type.
            var t = await Tipo(true);
            var a = Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CrearAusencia?idDia={d[0]}&dias=3", Aus(e, viejo, TTipoTransaccion.Insercion)));
            // Turns WhatsApp sending on in the shared RRHH.Configuracion row; the finally block
            // switches it back off even when the call fails, since other tests read the same
            // settings.
            _p.Sql("UPDATE RRHH.Configuracion SET EnviarWhatsapp = 1, TokenWhatsapp = 'tokH8', IdTelWhatsapp = '555h8'");
            try
            {
                // idDiaEdit and diasEdit=3 match the original reservation, and idDia and dias=4
                // are the new one; fechaIni, fechaFin and desc describe the old absence for the
                // removal notice. Traced: 22-3=19, plus 3 returned is 22, minus 4 is 18 pending
                // with 4 used.
                var c = Programa.Ok<Ausencia>(await _p.Post($"/Ausencias/CorregirDias?idDia={d[0]}&dias=4&idDiaEdit={d[0]}&diasEdit=3" +
                    $"&fechaIni=2026-12-21&fechaFin=2026-12-23&desc={viejo.Descripcion}",
                    Aus(e, t, TTipoTransaccion.Modificacion, a.IDAusencia, new DateTime(2026, 12, 28), new DateTime(2026, 12, 31))));
                Assert.Equal((a.IDAusencia, t.IDTipoAusencia, new DateTime(2026, 12, 28)), (c.IDAusencia, c.IdTipoAusencia, c.FechaIni));
            }
            finally
            {
                _p.Sql("UPDATE RRHH.Configuracion SET EnviarWhatsapp = 0, TokenWhatsapp = '', IdTelWhatsapp = ''");
            }
            Assert.Equal((18, 4), await Saldo(d[0]));

            // m[0] is the creation notice, m[1] reports removal of the old absence with the old
            // type, and m[2] reports assignment with the new type and dates.
            var m = Mails(e);
            Assert.Equal(Cuerpo(e, "Se te ha eliminado tu ausencia del tipo ", viejo, "12/21/2026", "12/23/2026"), (string)m[1]["body"]);
            Assert.Equal(Cuerpo(e, "Se te ha asignado una ausencia del tipo ", t, "12/28/2026", "12/31/2026"), (string)m[2]["body"]);
            var w = Whatsapps(e);
            // Only two messages, because the creation happened before WhatsApp was switched on;
            // each carries the phone id and token set above.
            Assert.Equal(2, w.Length);
            Assert.All(w, x => Assert.Equal(("555h8", "tokH8"), ((string)x["phoneNumberId"], (string)x["token"])));
            // Template parameters in order: full name as Nombre plus both surnames, the action
            // word, the type description, and the range written as "start a end".
            Assert.Equal(new[] { e.Nombre + " Ruiz Gil", "ELIMINADO", viejo.Descripcion, "12/21/2026 a 12/23/2026" },
                w[0]["body"]["template"]["components"][0]["parameters"].Select(x => (string)x["text"]));
            Assert.Equal(new[] { e.Nombre + " Ruiz Gil", "ASIGNADO", t.Descripcion, "12/28/2026 a 12/31/2026" },
                w[1]["body"]["template"]["components"][0]["parameters"].Select(x => (string)x["text"]));
        }
    }
}
