/*
 * Tests the request read endpoints: single lookups by key, own lists, paged lists with filters,
 * and approver inboxes. Each test creates fresh employees and types and uses random role,
 * department and absence ids, so key lookups can only match its own rows in the shared database.
 * Sol posts requests directly in a given state, with start days spaced by dia, which makes
 * newest-first order and date-range overlap predictable. Results are compared as id arrays, or as
 * "pages:ids" strings from Pag, so order, membership and page count are checked in one assertion.
 */
using lanbeTor.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class SolicitudesTests
    {
        private readonly Programa _p;
        public SolicitudesTests(Programa p) { _p = p; }
        /// <summary>
        /// One shared Random; Unico draws from 1,000,000 to 1,999,999,999, since the upper bound is
        /// exclusive.
        /// </summary>
        private static readonly Random Azar = new();
        private static int Unico() => Azar.Next(1_000_000, 2_000_000_000);

        /// <summary>
        /// Only the new id is returned, and the GUID in the name keeps every employee distinct.
        /// </summary>
        private async Task<int> Emp(int sup = 0, string roles = "") => Programa.Ok<Empleado>(await _p.Post(
            "/Empleados/ProcesarEmpleado", new Empleado { Nombre = "h9-" + Guid.NewGuid(), Supervisor = sup, Roles = roles })).IDEmpleado;

        /// <summary>
        /// Each type requires approval with two verifications; role and department default to 0.
        /// </summary>
        private async Task<int> Tipo(int rol = 0, int dep = 0) => Programa.Ok<TipoSolicitud>(await _p.Post(
            "/TiposSolicitud/ProcesarTipoSolicitud", new TipoSolicitud { Descripcion = "h9-" + Guid.NewGuid(), IdRol = rol,
                IdDepartamento = dep, NVerificaciones = 2, ReqAprobacion = true })).IDTipoSolicitud;

        // A request from day 1+dia to day 2+dia of January 2031.
        private async Task<Solicitud> Sol(int emp, int tipo, string estado, int dia = 0, int rol = 0, int sup = 0, int dep = 0,
            int aus = 0) => Programa.Ok<Solicitud>(await _p.Post("/Solicitud/ProcesarSolicitud", new Solicitud
            {
                IdEmpleado = emp, IdTipoSolicitud = tipo, Estado = estado, IdRol = rol, IdSupervisor = sup, IdDepartamento = dep,
                IdAusencia = aus, NVerificaciones = 2, ReqAprobacion = true, Descripcion = "h9",
                FechaInicio = new DateTime(2031, 1, 1).AddDays(dia), FechaFin = new DateTime(2031, 1, 2).AddDays(dia)
            }));

        /// <summary>
        /// The ids keep the server's order, so the assertions check the sort as well as the
        /// contents.
        /// </summary>
        private async Task<int[]> Ids(string url) =>
            Programa.Ok<List<Solicitud>>(await _p.Get("/Solicitud/" + url)).Select(s => s.IDSolicitud).ToArray();

        /// <summary>
        /// With no ids the join is empty, which gives strings such as "0:".
        /// </summary>
        private static string L(params int[] ids) => string.Join(",", ids);

        // "page count: ids of the page"
        private async Task<string> Pag(string url)
        {
            var p = Programa.Ok<PaginaSolicitud>(await _p.Get("/Solicitud/" + url));
            return p.PaginasTotales + ":" + L(p.Solicitudes.Select(s => s.IDSolicitud).ToArray());
        }

        /// <summary>
        /// A lookup that finds nothing still answers 200, with an empty request whose id is 0.
        /// </summary>
        private async Task<int> Una(string url) => Programa.Ok<Solicitud>(await _p.Get("/Solicitud/" + url)).IDSolicitud;

        [Fact] // J18
        public async Task Una_solicitud_y_la_primera_por_ausencia_departamento_rol_y_tipo()
        {
            // Role, department and absence are random, so only the two requests below carry them.
            int rol = Unico(), dep = Unico(), aus = Unico(), e = await Emp(), t = await Tipo(rol, dep);
            var a = await Sol(e, t, "P", 0, rol, 0, dep, aus);
            var b = await Sol(e, t, "P", 1, rol, 0, dep, aus);
            // The reread of b shows its start at day offset 1 and the fields exactly as posted.
            var x = Programa.Ok<Solicitud>(await _p.Get("/Solicitud/LeerSolicitudXId?idSolicitud=" + b.IDSolicitud));
            Assert.Equal((b.IDSolicitud, e, t, "P", new DateTime(2031, 1, 2)), (x.IDSolicitud, x.IdEmpleado, x.IdTipoSolicitud, x.Estado, x.FechaInicio));
            // Both a and b match each key, and each lookup returns a, the one created first.
            Assert.Equal(a.IDSolicitud, await Una("LeerSolicitudXIdAusencia?idAusencia=" + aus));
            Assert.Equal(a.IDSolicitud, await Una("LeerSolicitudXIdDepartamento?idDepartamento=" + dep));
            Assert.Equal(a.IDSolicitud, await Una("LeerSolicitudXIdRol?idRol=" + rol));
            Assert.Equal(a.IDSolicitud, await Una("LeerSolicitudXIdTipoSolicitud?idTipo=" + t));
            Assert.Equal(0, await Una("LeerSolicitudXIdRol?idRol=" + Unico())); // not in use
        }

        [Fact] // J19: own lists, newest first
        public async Task Mis_solicitudes_pendientes_entre_fechas_y_calendario()
        {
            int e = await Emp(), otro = await Emp(), t = await Tipo();
            var s1 = await Sol(e, t, "P", 0);
            var s2 = await Sol(e, t, "F", 10);
            var s3 = await Sol(e, t, "P", 20);
            // Another employee's request on the same dates shows that every list filters by
            // employee.
            await Sol(otro, t, "P", 10);
            // Newest first: s3, s2, s1, because offsets 20, 10 and 0 were created in that order.
            Assert.Equal(new[] { s3.IDSolicitud, s2.IDSolicitud, s1.IDSolicitud }, await Ids("LeerSolicitudesXIdEmpleado?idEmpleado=" + e));
            // Only state P remains, so s2 (F) drops out.
            Assert.Equal(new[] { s3.IDSolicitud, s1.IDSolicitud }, await Ids("LeerSolicitudesXIdEmpleadoUltimosPendientes?idEmpleado=" + e));
            // overlap with 12..21 January: s2 ends on the 12th, s3 starts on the 21st
            string rango = "idEmpleado=" + e + "&fechaInicio=2031-01-12&fechaFin=2031-01-21";
            Assert.Equal(new[] { s3.IDSolicitud, s2.IDSolicitud }, await Ids("LeerSolicitudesXIdEmpleadoEntreFechas?" + rango));
            Assert.Equal(new[] { s3.IDSolicitud, s2.IDSolicitud }, await Ids("LeerSolicitudesCalendario?" + rango));
            // Leaving out fechaInicio binds the default DateTime, which the database rejects; the
            // action answers 409 with the error text.
            var sinFecha = await _p.Get("/Solicitud/LeerSolicitudesXIdEmpleadoEntreFechas?idEmpleado=" + e + "&fechaFin=2031-01-21");
            Assert.Equal(HttpStatusCode.Conflict, sinFecha.Estado);
            Assert.Contains("SqlDateTime overflow", sinFecha.Texto);
        }

        [Fact] // J19: paged own list with filters
        public async Task Mis_solicitudes_paginadas_filtran_y_cuentan_paginas()
        {
            int e = await Emp(), d1 = Unico(), d2 = Unico(), t1 = await Tipo(0, d1), t2 = await Tipo(0, d2);
            // s1 is P at offset 0 in d1, s2 is F at offset 10 in d2, and s3 is R at offset 20 in
            // d1.
            int s1 = (await Sol(e, t1, "P", 0, dep: d1)).IDSolicitud, s2 = (await Sol(e, t2, "F", 10, dep: d2)).IDSolicitud,
                s3 = (await Sol(e, t1, "R", 20, dep: d1)).IDSolicitud;
            string u = "LeerSolicitudesEmpleadoPaginado?idEmpleado=" + e + "&tampag=";
            // Three rows at two per page give two pages, the first holding the newest two.
            Assert.Equal("2:" + L(s3, s2), await Pag(u + "2&pagina=1"));
            Assert.Equal("2:" + L(s1), await Pag(u + "2&pagina=2"));
            // Type t1 together with states P and R keeps s3 and s1, so everything fits on one
            // page.
            Assert.Equal("1:" + L(s3, s1), await Pag(u + "10&pagina=1&tipos=" + t1 + "&estados=P,R"));
            // Only s2 is in d2; the extra 0 in the department list matches none of these rows, and
            // an empty tipos value does not filter.
            Assert.Equal("1:" + L(s2), await Pag(u + "10&pagina=1&departamentos=" + d2 + ",0&tipos="));
            Assert.Equal("1:" + L(s3, s2), await Pag(u + "10&pagina=1&fechaInicio=2031-01-12&fechaFin=2031-01-21"));
            // With no matches the page count is 0 and the list is empty.
            Assert.Equal("0:", await Pag(u + "10&pagina=1&estados=I"));
        }

        [Fact] // J20 and visibility: inbox by role (Empleado.Roles) or as supervisor
        public async Task Bandeja_por_rol_o_supervisor_paginada_sin_ver_y_visibles()
        {
            // apr holds two roles, a random one plus rol; nadie holds none.
            int rol = Unico(), sup = await Emp(), apr = await Emp(0, Unico() + "," + rol), nadie = await Emp();
            // a reports to sup; tRol carries the role and tSup carries none.
            int a = await Emp(sup), b = await Emp(), tRol = await Tipo(rol), tSup = await Tipo();
            int s1 = (await Sol(a, tSup, "P", 0, sup: sup)).IDSolicitud;
            var s2 = await Sol(b, tRol, "P", 1, rol);
            int s3 = (await Sol(a, tRol, "F", 2, rol)).IDSolicitud, s4 = (await Sol(b, tRol, "P", 3, rol)).IDSolicitud;
            // apr's own request, under the role-less type, tests whether one's own requests reach
            // one's inbox.
            int propia = (await Sol(apr, tSup, "P")).IDSolicitud;
            // apr verifies s2 (first of two verifications): it leaves his unseen list
            s2.IdVerificados = apr.ToString(); s2.Verificaciones = 1;
            Programa.Ok<Solicitud>(await _p.Post("/Solicitud/ProcesarSolicitud", s2));

            string u = "LeerBandejaEntradaPaginada?idEmpleado=" + apr + "&tampag=";
            // apr's inbox holds s2, s3 and s4 through the role, but not s1 or propia; at two per
            // page that makes two pages.
            Assert.Equal("2:" + L(s4, s3), await Pag(u + "2&pagina=1"));
            Assert.Equal("2:" + L(s2.IDSolicitud), await Pag(u + "2&pagina=2"));
            // State P, employee b and type tRol leave s4 and s2.
            Assert.Equal("1:" + L(s4, s2.IDSolicitud), await Pag(u + "10&pagina=1&estados=P&empleados=" + b + "&tipos=" + tRol));
            // Only s4 is left unseen: s2 was verified by apr, and s3, in state F, is not listed
            // either.
            Assert.Equal(new[] { s4 }, await Ids("LeerBandejaEntradaSinVer?idEmpleado=" + apr));
            // The supervisor's unseen list holds s1, reached through IdSupervisor rather than a
            // role.
            Assert.Equal(new[] { s1 }, await Ids("LeerBandejaEntradaSinVer?idEmpleado=" + sup));
            Assert.Empty(await Ids("LeerBandejaEntradaSinVer?idEmpleado=" + nadie));
            // Visible to apr are its own request plus those matched by role, newest first.
            Assert.Equal(new[] { propia, s4, s3, s2.IDSolicitud }, await Ids("LeerSolicitudesVisiblesEmpleado?idEmpleado=" + apr));
            // a sees only its own requests, newest first.
            Assert.Equal(new[] { s3, s1 }, await Ids("LeerSolicitudesVisiblesEmpleado?idEmpleado=" + a));
        }
    }
}
