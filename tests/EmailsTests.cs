/*
 * Integration tests for internal mail between employees and for push notifications. Enviar posts
 * an EmailRRHH from one sender id to recipient employees whose addresses are built from their ids.
 * The tests check the captured mail per recipient, the stored message, the paged inbox and sent
 * views, and read marking through IdsVerificados. Ids come from NuevoId plus consecutive offsets,
 * so each test has its own employees.
 */
using lanbeTor.Entidades;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class EmailsTests
    {
        private readonly Programa _p;
        public EmailsTests(Programa p) { _p = p; }

        /// <summary>
        /// Random.Next excludes its upper bound, so ids run from 100000 to 899999, leaving room for
        /// the +1 and +2 offsets.
        /// </summary>
        private static int NuevoId() => new Random().Next(100000, 900000);

        private async Task<EmailRRHH> Enviar(int remitente, string asunto, params int[] destinos) =>
            Programa.Ok<EmailRRHH>(await _p.Post("/Emails/EnviarEmail", new EmailRRHH
            {
                IdEmpleado = remitente, Asunto = asunto, Mensaje = "Texto de " + asunto,
                Empleados = destinos.Select(d => new Empleado { IDEmpleado = d, Email = d + "@lanbetor.local" }).ToList()
            }));

        [Fact]
        public async Task EnviarEmail_manda_la_plantilla_a_cada_destinatario_y_lo_guarda()
        {
            int a = NuevoId(), b = a + 1, c = a + 2;
            string asunto = "Aviso " + Guid.NewGuid();
            EmailRRHH guardado = await Enviar(a, asunto, b, c);

            List<JObject> mails = Programa.Registros("mail").Where(m => (string)m["subject"] == asunto).ToList();
            // One mail is recorded per recipient; their order is not asserted, so the addresses
            // are sorted before comparing.
            Assert.Equal(new[] { b + "@lanbetor.local", c + "@lanbetor.local" }, mails.Select(m => (string)m["to"][0]).OrderBy(x => x));
            Assert.All(mails, m => Assert.Contains("<div>Texto de " + asunto + "</div>", (string)m["body"]));
            // The stored message keeps its recipients as a comma-joined id list, in the order
            // given.
            Assert.Equal(b + "," + c, guardado.IdsEmpleadosDestino);
            Assert.Equal(asunto, Programa.Ok<EmailRRHH>(await _p.Get("/Emails/LeerEmailXId?idEmail=" + guardado.IDEmail)).Asunto);
            // The sender a has exactly one sent message, the one just stored.
            Assert.Equal(guardado.IDEmail, Programa.Ok<List<EmailRRHH>>(await _p.Get("/Emails/LeerEmailsXIdEmpleado?idEmpleado=" + a)).Single().IDEmail);
        }

        [Fact]
        public async Task Bandeja_pagina_filtra_por_remitente_y_deja_de_mostrar_lo_visto()
        {
            int a = NuevoId(), b = a + 1, lector = a + 2;
            EmailRRHH primero = await Enviar(a, "Uno", lector);
            await Enviar(a, "Dos", lector);
            await Enviar(b, "Tres", lector);

            // The reader has three messages; with tampag=2, page 1 holds two and PaginasTotales is
            // 2 (three messages at two per page).
            var pagina = Programa.Ok<PaginaEmail>(await _p.Get($"/Emails/LeerBandejaEntradaEmailsPaginada?idEmpleado={lector}&pagina=1&tampag=2&vistos=true"));
            Assert.Equal(2, pagina.emails.Count);
            Assert.Equal(2, pagina.PaginasTotales);
            // Filtering by sender a leaves Uno and Dos, newest first.
            pagina = Programa.Ok<PaginaEmail>(await _p.Get($"/Emails/LeerBandejaEntradaEmailsPaginada?idEmpleado={lector}&pagina=1&tampag=5&empleados={a}&vistos=true"));
            Assert.Equal(new[] { "Dos", "Uno" }, pagina.emails.Select(e => e.Asunto));

            // Marking as read means putting the reader's id in IdsVerificados and saving through
            // ProcesarEmail; afterwards the unread list and the vistos=false inbox hold only Tres
            // and Dos.
            primero.IdsVerificados = lector.ToString();
            Programa.Ok<EmailRRHH>(await _p.Post("/Emails/ProcesarEmail", primero));
            var sinVer = Programa.Ok<List<EmailRRHH>>(await _p.Get("/Emails/LeerEmailsRecibidosSinVerXIdEmpleado?idEmpleado=" + lector));
            Assert.Equal(new[] { "Tres", "Dos" }, sinVer.Select(e => e.Asunto));
            pagina = Programa.Ok<PaginaEmail>(await _p.Get($"/Emails/LeerBandejaEntradaEmailsPaginada?idEmpleado={lector}&pagina=1&tampag=5&vistos=false"));
            Assert.Equal(2, pagina.emails.Count);

            // Sent view for a with one message per page and a fechaInicio well before the test's
            // messages: page 2 holds the older message, Uno, out of 2 pages.
            var enviados = Programa.Ok<PaginaEmail>(await _p.Get($"/Emails/LeerEmailsXIdEmpleadoPaginado?idEmpleado={a}&pagina=2&tampag=1&fechaInicio=2000-01-01"));
            Assert.Equal("Uno", enviados.emails.Single().Asunto);
            Assert.Equal(2, enviados.PaginasTotales);
        }

        [Fact]
        public async Task Notificacion_push_se_envia_y_se_cancela_una_vez()
        {
            // Three ids in IdsEmpsEnviar give three recipients; the captured push record carries
            // the message id, the text under contents.en and the configured key.
            var enviada = Programa.Ok<RespuestaOS>(await _p.Post("/Comun/EnviarNotificacion",
                new Notificacion { nombre_app = "lanbeTor", Asunto = "Aviso", Mensaje = "Cierre", IdsEmpsEnviar = "7,8,9" }));
            Assert.Equal(3, enviada.recipients);
            JObject push = Programa.Registros("push").Single(r => (string)r["id"] == enviada.id);
            Assert.Equal("Cierre", (string)push["body"]["contents"]["en"]);
            Assert.Equal("clave-local", (string)push["key"]);

            // The first cancel succeeds; cancelling the same id again gives 409 with the push
            // service's "Notification not found" text.
            Assert.True(Programa.Ok<RespuestaBorrar>(await _p.Get("/Comun/CancelarNotificacion?IdMen=" + enviada.id)).success);
            var otraVez = await _p.Get("/Comun/CancelarNotificacion?IdMen=" + enviada.id);
            Assert.Equal(HttpStatusCode.Conflict, otraVez.Estado);
            Assert.Contains("Notification not found", otraVez.Texto);
        }
    }
}
