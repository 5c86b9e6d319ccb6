/*
 * Drives the absence endpoints over HTTP through the shared Programa fixture: inserts, edits and
 * deletes, reads by employee, id, type and date range, paging, calendars and absence blocks. Each
 * test creates its own employees and absence types with random names through Emp and Tipo, so rows
 * left by other tests do not change the expected ids. Absences are built with A and saved with
 * Guardar. Results are compared as sorted id arrays from Ids, so the server's return order only
 * matters where a test compares a sequence directly.
 */
using dsCore.Tipos;
using lanbeTor.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection share one Programa instance and do not run in parallel
    /// with each other, which matters because they all write to the same server state.
    /// </summary>
    [Collection("programa")]
    public class AusenciasTests
    {
        private readonly Programa _p;
        public AusenciasTests(Programa p) { _p = p; }

        /// <summary>
        /// Every fixed date falls in one year, so the tests only need month and day.
        /// </summary>
        private static DateTime D(int m, int d) => new DateTime(2026, m, d);
        /// <summary>
        /// Matches the year-month-day form used in the query strings built from DateTime.Today.
        /// </summary>
        private const string F = "yyyy-MM-dd";

        /// <summary>
        /// Each call creates a new employee whose name has a random eight-character suffix. The
        /// optional supervisor and department ids let a test build a boss, subordinate and
        /// colleague structure.
        /// </summary>
        private async Task<Empleado> Emp(int supervisor = 0, int dep = 0) => Programa.Ok<Empleado>(await _p.Post("/Empleados/ProcesarEmpleado",
            new { Nombre = "H7" + Guid.NewGuid().ToString("N")[..8], Supervisor = supervisor, IdDepartamento = dep, TipoTrans = 1 }));

        /// <summary>
        /// Only the new absence type's id is returned, because the tests use nothing else from it.
        /// </summary>
        private async Task<int> Tipo() => Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia",
            new { Descripcion = "H7" + Guid.NewGuid().ToString("N")[..8], Activo = true, TipoTrans = 1 })).IDTipoAusencia;

        /// <summary>
        /// With the defaults (id 0 and Insercion) the absence is new. Passing an existing id
        /// together with Modificacion or Borrado turns the same shape into an edit or a delete.
        /// </summary>
        private static Ausencia A(Empleado e, int tipo, DateTime ini, DateTime fin, int id = 0, TTipoTransaccion tt = TTipoTransaccion.Insercion) =>
            new Ausencia { IDAusencia = id, IdEmpleado = e.IDEmpleado, IdTipoAusencia = tipo, Estado = "A", FechaIni = ini, FechaFin = fin, TipoTrans = tt };

        private async Task<Ausencia> Guardar(Ausencia a) => Programa.Ok<Ausencia>(await _p.Post("/Ausencias/ProcesarAusencia", a));

        private async Task<List<T>> Lista<T>(string url) => Programa.Ok<List<T>>(await _p.Get(url));

        /// <summary>
        /// Sorting the ids makes comparisons independent of the order the server returns rows in.
        /// </summary>
        private static int[] Ids(IEnumerable<Ausencia> l) => l.Select(a => a.IDAusencia).OrderBy(i => i).ToArray();

        [Fact]
        public async Task ProcesarAusencia_y_List_insertan_modifican_y_borran()
        {
            var e = await Emp(); int t = await Tipo();
            var a = await Guardar(A(e, t, D(11, 2), D(11, 3)));
            Assert.True(a.IDAusencia > 0 && a.FechaCreacion > DateTime.MinValue);
            // One batch mixes an edit, which stretches the first absence's end from D(11, 3) to
            // D(11, 5), with a new insert. Both come back in the list.
            var l = Programa.Ok<List<Ausencia>>(await _p.Post("/Ausencias/ProcesarAusenciaList", new[] {
                A(e, t, D(11, 2), D(11, 5), a.IDAusencia, TTipoTransaccion.Modificacion), A(e, t, D(12, 1), D(12, 1)) }));
            Assert.Equal(2, l.Count);
            var m = l.Single(x => x.IDAusencia == a.IDAusencia);
            // The edit must not touch FechaCreacion; the value returned by the first save must
            // survive.
            Assert.Equal((D(11, 5), a.FechaCreacion), (m.FechaFin, m.FechaCreacion));
            var otra = l.Single(x => x.IDAusencia != a.IDAusencia);
            // A batch holding only a delete is expected to return an empty list, so deleted rows
            // are not echoed back.
            Assert.Empty(Programa.Ok<List<Ausencia>>(await _p.Post("/Ausencias/ProcesarAusenciaList",
                new[] { A(e, t, D(12, 1), D(12, 1), otra.IDAusencia, TTipoTransaccion.Borrado) })));
            // A single delete answers with an absence whose id is 0.
            Assert.Equal(0, (await Guardar(A(e, t, D(1, 1), D(1, 1), a.IDAusencia, TTipoTransaccion.Borrado))).IDAusencia);
            Assert.Empty(await Lista<Ausencia>("/Ausencias/LeerAusenciasEmpleado?idEmpleado=" + e.IDEmpleado));
        }

        [Fact]
        public async Task Lecturas_por_empleado_rango_id_y_tipo()
        {
            var e = await Emp(); int t1 = await Tipo(), t2 = await Tipo();
            var nov = await Guardar(A(e, t1, D(11, 10), D(11, 12)));
            var dic = await Guardar(A(e, t2, D(12, 1), D(12, 3)));
            // The range D(11, 12)–D(11, 30) overlaps nov only on its last day, D(11, 12), so a
            // shared end day counts. dic starts on D(12, 1) and falls outside.
            string q = $"?idEmpleado={e.IDEmpleado}&fecha=2026-11-12&fecha2=2026-11-30";
            Assert.Equal(new[] { nov.IDAusencia }, Ids(await Lista<Ausencia>("/Ausencias/LeerAusencias" + q)));
            // The range D(11, 13)–D(12, 1) catches dic only through its first day and misses nov
            // by one day.
            Assert.Equal(new[] { dic.IDAusencia }, Ids(Programa.Ok<List<Ausencia>>(await _p.Post("/Ausencias/LeerAusenciasXIdEmpleadoFecha",
                new TiempoConsulta { IdEmpleado = e.IDEmpleado, FechaInicio = D(11, 13), FechaFin = D(12, 1) }))));
            Assert.Equal(Ids(new[] { nov, dic }), Ids(await Lista<Ausencia>("/Ausencias/LeerAusenciasEmpleado?idEmpleado=" + e.IDEmpleado)));
            var x = Programa.Ok<Ausencia>(await _p.Get("/Ausencias/LeerAusenciaXId?idAusencia=" + nov.IDAusencia));
            Assert.Equal((t1, D(11, 10), D(11, 12)), (x.IdTipoAusencia, x.FechaIni, x.FechaFin));
            // This endpoint returns one absence. The test expects dic, which was both saved last
            // and starts later than nov.
            Assert.Equal(dic.IDAusencia, Programa.Ok<Ausencia>(await _p.Get("/Ausencias/LeerAusenciaXIdEmpleado?idEmpleado=" + e.IDEmpleado)).IDAusencia);
            // t1 is a fresh type, so nov is the only absence that has it.
            Assert.Equal(nov.IDAusencia, Programa.Ok<Ausencia>(await _p.Get("/Ausencias/LeerAusenciaXIdTipoAusencia?idTipo=" + t1)).IDAusencia);
            // An unknown id is expected to give an empty absence with id 0, not an error status.
            Assert.Equal(0, Programa.Ok<Ausencia>(await _p.Get("/Ausencias/LeerAusenciaXId?idAusencia=-1")).IDAusencia);
        }

        [Fact]
        public async Task Paginadas_filtran_por_tipos_empleados_y_fechas_y_dan_el_numero_de_paginas()
        {
            var e1 = await Emp(); var e2 = await Emp(); int t1 = await Tipo(), t2 = await Tipo();
            var a = new[] { await Guardar(A(e1, t1, D(11, 1), D(11, 2))), await Guardar(A(e1, t2, D(12, 1), D(12, 2))),
                await Guardar(A(e2, t1, D(12, 10), D(12, 12))) };
            // The query always carries idEmpleado=e1. The empleados list is what decides whose
            // absences come back, since a[2] belongs to e2.
            async Task<PaginaAusencia> Pag(string q) => Programa.Ok<PaginaAusencia>(await _p.Get("/Ausencias/LeerAusenciasPaginadas?idEmpleado=" + e1.IDEmpleado + q));
            string emps = $"&empleados={e1.IDEmpleado},{e2.IDEmpleado}";
            var p1 = await Pag("&pagina=1&tampag=2" + emps); var p2 = await Pag("&pagina=2&tampag=2" + emps);
            // Three rows at two per page give two pages: the first holds 2 rows and the second
            // holds 1.
            Assert.Equal((2, 2, 2, 1), (p1.PaginasTotales, p2.PaginasTotales, p1.Ausencias.Count, p2.Ausencias.Count));
            Assert.Equal(Ids(a), Ids(p1.Ausencias.Concat(p2.Ausencias)));
            // Filtering by t1 keeps a[0] from e1 and a[2] from e2, across both listed employees.
            Assert.Equal(new[] { a[0].IDAusencia, a[2].IDAusencia }, Ids((await Pag($"&pagina=1&tampag=5{emps}&tipos={t1}")).Ausencias));
            // The range D(11, 2)–D(12, 1) touches a[0] on its last day and a[1] on its first day.
            // a[2] starts on D(12, 10), so it is left out.
            var r = await Pag($"&pagina=1&tampag=5{emps}&fecha=2026-11-02&fecha2=2026-12-01");
            Assert.Equal(1, r.PaginasTotales);
            Assert.Equal(Ids(a.Take(2)), Ids(r.Ausencias));
            // The same range in month/day/year form, with an encoded " 00:00:00" time on fecha2,
            // must yield the same rows as the ISO form.
            Assert.Equal(Ids(r.Ausencias), Ids((await Pag($"&pagina=1&tampag=5{emps}&fecha=11/02/2026&fecha2=12/01/2026%2000:00:00")).Ausencias));
            // With only fecha given, D(12, 12), the test expects a[2], whose last day is exactly
            // that date.
            Assert.Equal(new[] { a[2].IDAusencia }, Ids((await Pag($"&pagina=1&tampag=5&empleados={e2.IDEmpleado}&fecha=2026-12-12")).Ausencias));
        }

        [Fact]
        public async Task SinSolicitud_pagina_solo_las_ausencias_del_empleado_sin_solicitud()
        {
            var e = await Emp(); var otro = await Emp(); int t1 = await Tipo(), t2 = await Tipo();
            var con = await Guardar(A(e, t1, D(11, 1), D(11, 2)));
            var sin = new[] { await Guardar(A(e, t1, D(11, 5), D(11, 6))), await Guardar(A(e, t2, D(12, 5), D(12, 6))) };
            await Guardar(A(otro, t1, D(11, 5), D(11, 6)));
            // Linking a request to con through IdAusencia is what should remove con from the
            // "without request" list.
            Programa.Ok<Solicitud>(await _p.Post("/Solicitud/ProcesarSolicitud", new { IdEmpleado = e.IDEmpleado, IdAusencia = con.IDAusencia,
                Estado = "F", FechaInicio = D(11, 1), FechaFin = D(11, 2), TipoTrans = 1 }));
            string u = $"/Ausencias/LeerAusenciasSinSolicitudXIdEmpleadoPaginadas?idEmpleado={e.IDEmpleado}&pagina=1";
            // Two absences remain, so a page size of 1 gives 2 pages of one row each.
            var r = Programa.Ok<PaginaAusencia>(await _p.Get(u + "&tampag=1"));
            Assert.Equal((2, 1), (r.PaginasTotales, r.Ausencias.Count));
            Assert.Equal(Ids(sin), Ids(Programa.Ok<PaginaAusencia>(await _p.Get(u + "&tampag=5")).Ausencias));
            // sin[0] has type t1 and is dropped by the tipos filter. sin[1] has type t2 and dates
            // after D(11, 6), so it is kept.
            Assert.Equal(new[] { sin[1].IDAusencia }, Ids(Programa.Ok<PaginaAusencia>(await _p.Get(u + $"&tampag=5&tipos={t2}&fecha=2026-11-06")).Ausencias));
        }

        [Fact]
        public async Task Hoy_y_calendario_del_empleado_se_amplian_con_verSubs_y_verTodo()
        {
            var jefe = await Emp(); var sub = await Emp(jefe.IDEmpleado); var otro = await Emp(); int t = await Tipo();
            // The "today" endpoints use the current date, so these absences are built around
            // DateTime.Today and not with D.
            DateTime hoy = DateTime.Today;
            // a[0] is the boss today, a[1] is the subordinate spanning today, a[2] is an unrelated
            // employee today, and a[3] is the subordinate starting five days ahead.
            var a = new[] { await Guardar(A(jefe, t, hoy, hoy)), await Guardar(A(sub, t, hoy.AddDays(-1), hoy.AddDays(1))),
                await Guardar(A(otro, t, hoy, hoy)), await Guardar(A(sub, t, hoy.AddDays(5), hoy.AddDays(6))) };
            string u = "/Ausencias/LeerAusenciasHoyXEmpleado?idEmpleado=" + jefe.IDEmpleado;
            Assert.Equal(new[] { a[0].IDAusencia }, Ids(await Lista<Ausencia>(u)));
            // verSubs adds the subordinate's a[1], which covers today. a[3] is not today, so it
            // stays out.
            Assert.Equal(Ids(a.Take(2)), Ids(await Lista<Ausencia>(u + "&verSubs=true")));
            // Assert.Subset checks that a[0]–a[2] are all within the verTodo result, which may
            // also hold other employees' absences from today.
            Assert.Subset(Ids(await Lista<Ausencia>(u + "&verTodo=true")).ToHashSet(), Ids(a.Take(3)).ToHashSet());
            Assert.DoesNotContain(a[3].IDAusencia, Ids(await Lista<Ausencia>(u + "&verTodo=true")));
            // The window runs from tomorrow to five days ahead. The boss has nothing there.
            string c = $"/Ausencias/LeerAusenciasXEmpleadoCalendario?idEmpleado={jefe.IDEmpleado}&fecha={hoy.AddDays(1).ToString(F)}&fecha2={hoy.AddDays(5).ToString(F)}";
            Assert.Empty(await Lista<Ausencia>(c));
            // a[1] enters through its last day (tomorrow) and a[3] through its first day (five
            // days ahead), so both window edges are inclusive.
            Assert.Equal(Ids(new[] { a[1], a[3] }), Ids(await Lista<Ausencia>(c + "&verSubs=true")));
        }

        [Fact]
        public async Task Calendarios_juntan_ausencias_y_solicitudes_del_empleado_sus_subordinados_y_su_departamento()
        {
            // A random department id keeps the colleague relation limited to the employees created
            // here.
            int dep = new Random().Next(100000, 999999);
            // jefe and col share the department. sub reports to jefe but has no department. otro
            // is related to neither.
            var jefe = await Emp(0, dep); var sub = await Emp(jefe.IDEmpleado); var col = await Emp(0, dep); var otro = await Emp(); int t = await Tipo();
            var a = new List<int>();
            foreach (var e in new[] { jefe, sub, col, otro }) a.Add((await Guardar(A(e, t, D(12, 7), D(12, 8)))).IDAusencia);
            var s = Programa.Ok<Solicitud>(await _p.Post("/Solicitud/ProcesarSolicitud", new { IdEmpleado = jefe.IDEmpleado, Descripcion = "H7",
                FechaInicio = D(12, 9), FechaFin = D(12, 9), Libre = true, TipoTrans = 1 }));
            // The window D(12, 8)–D(12, 9) holds each absence's last day and the request's only
            // day.
            string q = "&fecha=2026-12-08&fecha2=2026-12-09";
            var todos = await Lista<DatosCalendario>($"/Ausencias/LeerCalendarioAusencias?idEmpleado={jefe.IDEmpleado}" + q);
            // The absences of jefe, sub and col appear, while otro's is left out.
            Assert.Equal(a.Take(3).OrderBy(i => i), todos.Where(d => d.Ausencia).Select(d => d.Id).OrderBy(i => i));
            // The request comes back as an entry with Ausencia false, carrying its own id, Libre
            // flag, description and start.
            Assert.Contains(todos, d => !d.Ausencia && d.Id == s.IDSolicitud && d.Libre && d.Descripcion == "H7" && d.FechaInicio == D(12, 9));
            var uno = await Lista<DatosCalendario>($"/Ausencias/LeerCalendarioAusenciasUnEmpleado?idEmpleado={jefe.IDEmpleado}" + q);
            // Compared as an ordered sequence: the single-employee calendar lists jefe's absence
            // first, then his request, and nothing from sub or col.
            Assert.Equal(new[] { (true, a[0]), (false, s.IDSolicitud) }, uno.Select(d => (d.Ausencia, d.Id)));
            // A window after every entry gives an empty calendar.
            Assert.Empty(await Lista<DatosCalendario>($"/Ausencias/LeerCalendarioAusenciasUnEmpleado?idEmpleado={jefe.IDEmpleado}&fecha=2026-12-10&fecha2=2026-12-31"));
        }

        [Fact]
        public async Task Bloque_se_crea_edita_lee_y_borra_con_sus_ausencias()
        {
            var e1 = await Emp(); var e2 = await Emp(); var e3 = await Emp(); int t = await Tipo();
            var b = Programa.Ok<BloqueAusencia>(await _p.Post("/Ausencias/ProcesarBloqueAusencia", new BloqueAusencia { IdTipoAusencia = t, Nombre = "H7",
                FechaIni = D(12, 24), FechaFin = D(12, 26), TipoTrans = TTipoTransaccion.Insercion,
                Ausencias = new List<Ausencia> { A(e1, t, D(12, 24), D(12, 26)), A(e2, t, D(12, 24), D(12, 26)) } }));
            Assert.True(b.IDBloque > 0);
            // Each absence saved with the block gets the new block id.
            Assert.All(b.Ausencias, a => Assert.Equal(b.IDBloque, a.IdBloque));
            var del = b.Ausencias.Single(a => a.IdEmpleado == e1.IDEmpleado);
            // The edit marks e1's absence for deletion, renames the block and switches the block
            // to Modificacion.
            del.TipoTrans = TTipoTransaccion.Borrado; b.Nombre = "H7b"; b.TipoTrans = TTipoTransaccion.Modificacion;
            // Only the changes are sent. e2's absence is left out of the list yet is expected to
            // remain, so absences not sent are kept.
            b.Ausencias = new List<Ausencia> { del, A(e3, t, D(12, 24), D(12, 26)) };
            b = Programa.Ok<BloqueAusencia>(await _p.Post("/Ausencias/ProcesarBloqueAusencia", b));
            Assert.Equal("H7b", b.Nombre);
            Assert.Equal(new[] { e2.IDEmpleado, e3.IDEmpleado }, b.Ausencias.Select(a => a.IdEmpleado).OrderBy(i => i));
            var x = Programa.Ok<BloqueAusencia>(await _p.Get("/Ausencias/LeerBloqueAusenciaXId?idBloque=" + b.IDBloque));
            Assert.Equal(Ids(b.Ausencias), Ids(x.Ausencias));
            Assert.Equal(Ids(b.Ausencias), Ids((await Lista<BloqueAusencia>("/Ausencias/LeerBloquesAusencias")).Single(k => k.IDBloque == b.IDBloque).Ausencias));
            // D(12, 26)–D(12, 31) touches the block only on its last day, and the block still
            // comes back with both absences.
            Assert.Equal(2, (await Lista<BloqueAusencia>("/Ausencias/LeerBloquesAusenciasFechas?fecha=2026-12-26&fecha2=2026-12-31")).Single(k => k.IDBloque == b.IDBloque).Ausencias.Count);
            // From D(12, 27) on, the block no longer overlaps the range.
            Assert.DoesNotContain(await Lista<BloqueAusencia>("/Ausencias/LeerBloquesAusenciasFechas?fecha=2026-12-27&fecha2=2026-12-31"), k => k.IDBloque == b.IDBloque);
            string pq = $"/Ausencias/LeerBloquesAusenciasPaginadas?idEmpleado={e1.IDEmpleado}&pagina=1&tampag=5&empleados=";
            // e3 was added during the edit, so filtering by e3 finds the block on a single page.
            var pg = Programa.Ok<PaginaBloques>(await _p.Get(pq + e3.IDEmpleado));
            Assert.Equal((1, b.IDBloque), (pg.PaginasTotales, pg.Bloques.Single().IDBloque));
            // e1's absence was removed, so filtering by e1 no longer finds the block.
            Assert.Empty(Programa.Ok<PaginaBloques>(await _p.Get(pq + e1.IDEmpleado)).Bloques);
            // A type id that differs from t filters the block out.
            Assert.Empty(Programa.Ok<PaginaBloques>(await _p.Get(pq + e3.IDEmpleado + "&tipos=" + (t + 100000))).Bloques);
            b.TipoTrans = TTipoTransaccion.Borrado; b.Ausencias = null;
            // Deleting the block returns id 0, even with Ausencias set to null.
            Assert.Equal(0, Programa.Ok<BloqueAusencia>(await _p.Post("/Ausencias/ProcesarBloqueAusencia", b)).IDBloque);
            // The block delete also removes e2's absence, which was never sent for deletion
            // itself.
            Assert.Empty(await Lista<Ausencia>("/Ausencias/LeerAusenciasEmpleado?idEmpleado=" + e2.IDEmpleado));
        }

        [Fact]
        public async Task Lecturas_sin_fechas_sin_cuerpo_o_con_fecha_mala_dan_409()
        {
            // Three malformed reads: LeerAusencias without fecha and fecha2, a date-range post
            // with no body, and a paged read with an unparsable fecha.
            var r = new[] { await _p.Get("/Ausencias/LeerAusencias?idEmpleado=1"), await _p.Post("/Ausencias/LeerAusenciasXIdEmpleadoFecha", null),
                await _p.Get("/Ausencias/LeerAusenciasPaginadas?idEmpleado=1&pagina=1&tampag=5&fecha=mal") };
            Assert.All(r, x => Assert.Equal(HttpStatusCode.Conflict, x.Estado));
            // The missing-dates case is expected to fail with error text that names SqlDateTime.
            Assert.Contains("SqlDateTime", r[0].Texto);
        }
    }
}
