/*
 * Exercises the catalog endpoints over HTTP through the shared Programa fixture: departments,
 * teams, request types, absence types, employee day balances, start values, configuration and the
 * generic list and single-row readers. Most tests save a record, change it, read it back and
 * delete it. After a delete, a read by id returns id 0 or the list no longer holds the row. Random
 * suffixes from U keep names apart between tests. One test inserts rows straight into tables with
 * _p.Sql and then reads them through the start values endpoint.
 */
using lanbeTor.Entidades;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    /// <summary>
    /// Sharing the collection runs these tests one at a time with the same server state as the
    /// absence tests.
    /// </summary>
    [Collection("programa")]
    public class CatalogosTests
    {
        private readonly Programa _p;
        public CatalogosTests(Programa p) { _p = p; }
        /// <summary>
        /// Ten hex characters from a new GUID make each test's names distinct.
        /// </summary>
        private static string U() => Guid.NewGuid().ToString("N").Substring(0, 10);
        private const dsCore.Tipos.TTipoTransaccion Borrar = dsCore.Tipos.TTipoTransaccion.Borrado;

        [Fact]
        public async Task Departamentos_alta_edicion_lista_y_baja()
        {
            string u = U();
            // No TipoTrans is set here, and the test expects a new id back, so the default value
            // leads to an insert.
            var d = Programa.Ok<Departamento>(await _p.Post("/Departamentos/ProcesarDepartamento",
                new Departamento { Descripcion = "Dep " + u, Roles = "", RecibeNotificacion = true }));
            // Activo comes back true even though the test never set it.
            Assert.True(d.IDDepartamento > 0 && d.RecibeNotificacion && d.Activo);
            // Re-posting the returned object, which now has an id, is expected to update that
            // record.
            d.Descripcion = "Dep2 " + u; d.Activo = false;
            Programa.Ok<Departamento>(await _p.Post("/Departamentos/ProcesarDepartamento", d));
            var x = Programa.Ok<Departamento>(await _p.Get("/Departamentos/LeerDepartamentoXId?idDepartamento=" + d.IDDepartamento));
            Assert.Equal(("Dep2 " + u, false), (x.Descripcion, x.Activo));
            Assert.Contains(Programa.Ok<List<Departamento>>(await _p.Get("/Departamentos/LeerDepartamentos")), e => e.Descripcion == "Dep2 " + u);
            d.TipoTrans = Borrar;
            Assert.Equal(0, Programa.Ok<Departamento>(await _p.Post("/Departamentos/ProcesarDepartamento", d)).IDDepartamento);
            // Reading a deleted department gives an empty object with id 0, not an error.
            Assert.Equal(0, Programa.Ok<Departamento>(await _p.Get("/Departamentos/LeerDepartamentoXId?idDepartamento=" + d.IDDepartamento)).IDDepartamento);
        }

        [Fact]
        public async Task Equipos_alta_edicion_lectura_por_idCentro_y_baja()
        {
            string u = U();
            var a = Programa.Ok<Equipo>(await _p.Post("/Equipos/ProcesarEquipos", new Equipo { Nombre = "A " + u }));
            var b = Programa.Ok<Equipo>(await _p.Post("/Equipos/ProcesarEquipos", new Equipo { Nombre = "B " + u }));
            a.Nombre = "A2 " + u;
            Programa.Ok<Equipo>(await _p.Post("/Equipos/ProcesarEquipos", a));
            // The query parameter is named idCentro, but it carries the team's IDEquipo.
            Assert.Equal("A2 " + u, Programa.Ok<Equipo>(await _p.Get("/Equipos/LeerEquipoXId?idCentro=" + a.IDEquipo)).Nombre);
            b.TipoTrans = Borrar;
            Programa.Ok<Equipo>(await _p.Post("/Equipos/ProcesarEquipos", b));
            var l = Programa.Ok<List<Equipo>>(await _p.Get("/Equipos/LeerEquipos"));
            Assert.Contains(l, e => e.IDEquipo == a.IDEquipo);
            Assert.DoesNotContain(l, e => e.IDEquipo == b.IDEquipo);
        }

        [Fact]
        public async Task TiposSolicitud_alta_con_y_sin_tipo_de_ausencia_edicion_y_baja()
        {
            string u = U();
            var t = Programa.Ok<TipoSolicitud>(await _p.Post("/TiposSolicitud/ProcesarTipoSolicitud", new TipoSolicitud
                { Descripcion = "S " + u, DiasMinimos = 1, DiasMaximos = 5, ReqAprobacion = true, NVerificaciones = 2 }));
            Assert.True(t.IDTipoSolicitud > 0 && t.ReqAprobacion && t.Activo);
            // IdTipoAusencia stays null when no absence type is sent.
            Assert.Null(t.IdTipoAusencia);
            t.IdTipoAusencia = 7; t.Libre = true;
            Programa.Ok<TipoSolicitud>(await _p.Post("/TiposSolicitud/ProcesarTipoSolicitud", t));
            var x = Programa.Ok<TipoSolicitud>(await _p.Get("/TiposSolicitud/LeerTipoSolicitudXId?idTipoSolicitud=" + t.IDTipoSolicitud));
            // The edit's values come back, and the untouched DiasMaximos and NVerificaciones keep
            // their original values.
            Assert.Equal((7, true, 5, 2), (x.IdTipoAusencia, x.Libre, x.DiasMaximos, x.NVerificaciones));
            Assert.Contains(Programa.Ok<List<TipoSolicitud>>(await _p.Get("/TiposSolicitud/LeerTiposSolicitud")), e => e.IDTipoSolicitud == t.IDTipoSolicitud);
            t.TipoTrans = Borrar;
            Programa.Ok<TipoSolicitud>(await _p.Post("/TiposSolicitud/ProcesarTipoSolicitud", t));
            Assert.DoesNotContain(Programa.Ok<List<TipoSolicitud>>(await _p.Get("/TiposSolicitud/LeerTiposSolicitud")), e => e.IDTipoSolicitud == t.IDTipoSolicitud);
        }

        [Fact]
        public async Task TiposAusencia_lectura_por_id_devuelve_el_tipo_y_baja()
        {
            string u = U();
            var t = Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia",
                new TipoAusencia { Descripcion = "T " + u, Color = "#0f0", DiasMax = 22, Solicitable = true }));
            t.PorHoras = true;
            Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia", t));
            var x = Programa.Ok<TipoAusencia>(await _p.Get("/Ausencias/LeerTipoAusenciaXId?idTipoAusencia=" + t.IDTipoAusencia));
            // Color, DiasMax and Solicitable from the insert survive the later edit that only sets
            // PorHoras.
            Assert.Equal(("T " + u, "#0f0", 22, true, true), (x.Descripcion, x.Color, x.DiasMax, x.Solicitable, x.PorHoras));
            Assert.Contains(Programa.Ok<List<TipoAusencia>>(await _p.Get("/Ausencias/LeerTiposAusencia")), e => e.IDTipoAusencia == t.IDTipoAusencia);
            t.TipoTrans = Borrar;
            Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia", t));
            Assert.Equal(0, Programa.Ok<TipoAusencia>(await _p.Get("/Ausencias/LeerTipoAusenciaXId?idTipoAusencia=" + t.IDTipoAusencia)).IDTipoAusencia);
        }

        [Fact]
        public async Task DiasEmpleado_los_pendientes_los_calcula_la_base_y_baja()
        {
            var d = Programa.Ok<DiaEmpleado>(await _p.Post("/DiasEmpleado/ProcesarDiaEmpleado",
                new DiaEmpleado { IdTipo = 1, IdPeriodo = 1, IdEmpleado = 9, DiasMax = 22, DiasUsados = 3, DiasPend = 99 }));
            // The 99 sent as DiasPend is ignored, and the value is recalculated as DiasMax minus
            // DiasUsados: 22 − 3 = 19.
            Assert.Equal(19, d.DiasPend);
            d.DiasUsados = 5; d.Informativa = true;
            Programa.Ok<DiaEmpleado>(await _p.Post("/DiasEmpleado/ProcesarDiaEmpleado", d));
            var x = Programa.Ok<DiaEmpleado>(await _p.Get("/DiasEmpleado/LeerDiaEmpleadoXId?idDiaEmpleado=" + d.IDDiaEmpleado));
            // After DiasUsados becomes 5, the stored balance is 22 − 5 = 17.
            Assert.Equal((17, true, 9), (x.DiasPend, x.Informativa, x.IdEmpleado));
            d.TipoTrans = Borrar;
            Programa.Ok<DiaEmpleado>(await _p.Post("/DiasEmpleado/ProcesarDiaEmpleado", d));
            Assert.Equal(0, Programa.Ok<DiaEmpleado>(await _p.Get("/DiasEmpleado/LeerDiaEmpleadoXId?idDiaEmpleado=" + d.IDDiaEmpleado)).IDDiaEmpleado);
        }

        [Fact]
        public async Task Procesar_sin_cuerpo_da_409()
        {
            // A save with no body is expected to answer 409 Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await _p.Post("/Equipos/ProcesarEquipos", null)).Estado);
        }

        [Fact]
        public async Task ValoresInicio_se_guardan_y_un_valor_no_enviado_se_borra_configuracion_y_html()
        {
            string u = U();
            Programa.Ok<ValoresInicio>(await _p.Post("/Inicio/ProcesarValoresInicio", new ValoresInicio { NombreEmpresa = u, BtnColor = "#123" }));
            // The second save leaves BtnColor unset, and it comes back as an empty string, so
            // every save replaces the whole set of values.
            var v = Programa.Ok<ValoresInicio>(await _p.Post("/Inicio/ProcesarValoresInicio", new ValoresInicio { NombreEmpresa = u + "2" }));
            Assert.Equal((u + "2", ""), (v.NombreEmpresa, v.BtnColor));
            v = Programa.Ok<ValoresInicio>(await _p.Get("/Inicio/LeerValoresInicio"));
            Assert.Equal(u + "2", v.NombreEmpresa);
            // The configuration must carry a positive PIN length.
            Assert.True(Programa.Ok<Configuracion>(await _p.Get("/Comun/LeerConfiguracion")).LongitudPIN > 0);
            // The start HTML for an employee is only checked for containing markup.
            Assert.Contains("<", Programa.Ok<string>(await _p.Get("/Comun/LeerHtmlInicio?idEmpleado=1")));
        }

        [Fact]
        public async Task ValoresInicio_dan_las_empresas_y_operaciones_de_sus_tablas()
        {
            string u = U();
            // Two companies go straight into the table, and their fields must come back unchanged
            // in ValoresInicio.Empresas.
            _p.Sql($"INSERT INTO WebB.Empresa (RazonSocial, CIF, IdEmpresaArticulos) VALUES ('A {u}', 'B1', 3), ('B {u}', 'B2', 0)");
            // SirveProv is stored as 1 and read back as true.
            _p.Sql($"INSERT INTO WebB.Operacion (CV, Descripcion, Visible, Contrato, SirveProv) VALUES ('V', 'Op {u}', 'S', 'C1', 1)");
            var v = Programa.Ok<ValoresInicio>(await _p.Get("/Inicio/LeerValoresInicio"));
            // Compared as an ordered sequence, so A-named company must precede B-named one.
            Assert.Equal(new[] { ("A " + u, "B1", 3), ("B " + u, "B2", 0) },
                v.Empresas.Where(e => e.RazonSocial.EndsWith(u)).Select(e => (e.RazonSocial, e.Cif, e.IdEmpresaArticulos)));
            var o = v.Operaciones.Single(x => x.Descripcion == "Op " + u);
            Assert.Equal(("V", "S", "C1", true), (o.CV, o.Visible, o.Contrato, o.SirveProv));
            Assert.True(o.Id > 0);
        }

        [Fact]
        public async Task LeerLista_cuenta_todo_y_pagina_LeerUno_lee_por_clave_y_objeto_inexistente_da_409()
        {
            string u = U();
            var ids = new List<int>();
            // Three absence types with descriptions u0, u1 and u2; the ids grow in insert order.
            for (int i = 0; i < 3; i++)
                ids.Add(Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia", new TipoAusencia { Descripcion = u + i })).IDTipoAusencia);
            // Requests pages of 2 rows, sorted by ID in descending order, keeping descriptions
            // that start with u, so exactly the three types above match.
            object Criterio(int pag) => new { Entidad = "TipoDoc", EntidadVista = "Aplicacion.VTiposAusencia", TamanoPagina = 2, NumPagina = pag,
                CampoOrdenacion = "ID", TipoOrden = "DESC", CamposBusqueda = new[] { new { NombreCampo = "Descripcion", Operador = "Comienza", Valor = u, Tipo = "String" } } };
            var r1 = Programa.Ok<JObject>(await _p.Post("/Comun/LeerLista", Criterio(1)));
            var r2 = Programa.Ok<JObject>(await _p.Post("/Comun/LeerLista", Criterio(2)));
            // Three matches at two per page give two pages.
            Assert.Equal((3, 2), ((int)r1["contadorResultados"], (int)r1["numeroPaginas"]));
            // Descending ID puts the last insert first: page 1 holds ids[2] and ids[1], and page 2
            // holds ids[0].
            Assert.Equal(new[] { ids[2], ids[1], ids[0] }, r1["listaResultados"].Concat(r2["listaResultados"]).Select(e => (int)e["id"]));
            // LeerUno gets its criterion as an already serialized JSON string and not as an
            // object.
            var uno = Programa.Ok<JObject>(await _p.Post("/Comun/LeerUno", JsonConvert.SerializeObject(new { NombreEntidad = "TipoDoc", CampoClave = "ID", Valor = ids[1] })));
            // Reading by key ids[1] returns the second type, whose description is u + "1".
            Assert.Equal(u + "1", (string)uno["descripcion"]);
            // A view name that does not exist makes the generic list read answer 409 Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await _p.Post("/Comun/LeerLista", new { Entidad = "TipoDoc", EntidadVista = "Aplicacion.NoExiste" + u })).Estado);
        }
    }
}
