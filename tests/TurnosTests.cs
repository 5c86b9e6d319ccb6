/*
 * Tests the time-tracking endpoints: shifts and day plans, clock-ins, rotating schedules by ISO
 * week, per-day calendars, period closings and the schedule check. Shifts feed day plans, and a
 * rotating schedule assigns a plan to each weekday of a week. The calendars then build one row per
 * day from those plans, the clock-ins, absences and centre holidays, so the tests check minutes
 * worked against planned minutes for known punches. Most data gets random suffixes or ids; the
 * schedule check reads employee 18100, so those tests write its schedule for today or yesterday
 * and one removes it in a finally block. The open period closing is global state that the closing
 * test reads first and then changes.
 */
using dsCore.Tipos;
using lanbeTor.Entidades;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class TurnosTests
    {
        private readonly Programa _p;
        public TurnosTests(Programa p) { _p = p; }

        /// <summary>
        /// Eight hex characters of a GUID keep descriptions and names unique across runs against
        /// the same database.
        /// </summary>
        private static string U() => Guid.NewGuid().ToString("N")[..8];
        // Lunes de la semana ISO 10 de 2031 (3 de marzo) y la siguiente.
        private static readonly DateTime L = ISOWeek.ToDateTime(2031, 10, DayOfWeek.Monday);

        /// <summary>
        /// Only the time of day matters, so HI and HF are parsed on a fixed dummy date;
        /// CantidadHoras is sent only when given.
        /// </summary>
        private async Task<Turno> Turno(string hi, string hf, bool flex = false, decimal? horas = null) =>
            Programa.Ok<Turno>(await _p.Post("/Turnos/ProcesarTurno", new Turno { Descripcion = "T" + U(), HI = DateTime.Parse("2031-01-01 " + hi),
                HF = DateTime.Parse("2031-01-01 " + hf), HorarioFlexible = flex, CantidadHoras = horas }));
        /// <summary>
        /// A day plan holds one or two shifts; IdT2 is optional.
        /// </summary>
        private async Task<Jornada> Jornada(int t1, int? t2 = null) =>
            Programa.Ok<Jornada>(await _p.Post("/Turnos/ProcesarJornada", new Jornada { Descripcion = "J" + U(), IdT1 = t1, IdT2 = t2 }));
        /// <summary>
        /// Only Apellido1 is sent, so the full name the server returns is the first name plus "
        /// Sanz".
        /// </summary>
        private async Task<Empleado> Empleado(int dep = 0) => Programa.Ok<Empleado>(await _p.Post("/Empleados/ProcesarEmpleado",
            new { Nombre = "Eva" + U(), Apellido1 = "Sanz", IdDepartamento = dep, TipoTrans = 1 }));
        /// <summary>
        /// A null hora sends DateTime.MinValue, which the server replaces with the current time; id
        /// 0 with transaction 0 inserts, an existing id with transaction 0 modifies.
        /// </summary>
        private async Task<TiempoJor> Fichar(int e, string hora, TTipoTransaccion tt = 0, int id = 0) =>
            Programa.Ok<TiempoJor>(await _p.Post("/Turnos/ProcesarTiempo", new TiempoJor { IDTiempo = id, IdEmpleado = e,
                Hora = hora == null ? DateTime.MinValue : DateTime.Parse(hora), Accion = "E", Latitud = 43.1m, Dispositivo = "movil", TipoTrans = tt }));
        /// <summary>
        /// The schedule is weekly ("S") and sets only Monday and Tuesday; posting the same employee
        /// and week again updates the same row.
        /// </summary>
        private async Task<TurnoRotativo> Rotativo(int e, int semana, int año, int? lunes, int? martes = null, int id = 0) =>
            Programa.Ok<TurnoRotativo>(await _p.Post("/Turnos/ProcesarTurnoRotativo", new TurnoRotativo { IDTurnoRotativo = id, IdEmpleado = e,
                Periodo = "S", NumeroPeriodo = semana, Año = año, IdJornadaLunes = lunes, IdJornadaMartes = martes }));
        // El turno rotativo del empleado 18100, el que VerificarHorario comprueba, con la jornada j solo el día dado.
        private async Task<TurnoRotativo> Rotativo18100(DateTime dia, int j)
        {
            // Week number and year both come from ISOWeek, so a day near the new year lands in the
            // right ISO year.
            var r = new TurnoRotativo { IdEmpleado = 18100, Periodo = "S", NumeroPeriodo = ISOWeek.GetWeekOfYear(dia), Año = ISOWeek.GetYear(dia) };
            // The array follows DayOfWeek, with Sunday at 0, and reflection sets that day's
            // property; for example a Wednesday is index 3, which sets IdJornadaMiercoles.
            typeof(TurnoRotativo).GetProperty("IdJornada" + new[] { "Domingo", "Lunes", "Martes", "Miercoles", "Jueves", "Viernes", "Sabado" }[(int)dia.DayOfWeek])
                .SetValue(r, j);
            return Programa.Ok<TurnoRotativo>(await _p.Post("/Turnos/ProcesarTurnoRotativo", r));
        }
        /// <summary>
        /// The action name is a parameter because the three calendar actions share this request and
        /// response shape.
        /// </summary>
        private async Task<List<DatosCalendarioJornada>> Calendario(string accion, int e, DateTime ini, DateTime fin) =>
            Programa.Ok<List<DatosCalendarioJornada>>(await _p.Post("/Turnos/" + accion, new TiempoConsulta { IdEmpleado = e, FechaInicio = ini, FechaFin = fin }));

        [Fact]
        public async Task J28_turnos_y_jornadas_se_guardan_leen_y_borran()
        {
            var t = await Turno("08:00", "14:00");
            // Only the hours are compared, since the stored date part is the dummy one.
            Assert.Equal((8, 14), (t.HI.Hour, t.HF.Hour));
            // Posting back the saved shift with its id updates it in place.
            t.Descripcion += " bis"; t.CantidadHoras = 5.5m;
            Assert.Equal(5.5m, Programa.Ok<Turno>(await _p.Post("/Turnos/ProcesarTurno", t)).CantidadHoras);
            Assert.Equal(t.Descripcion, Programa.Ok<Turno>(await _p.Get("/Turnos/LeerTurnoXId?idTurno=" + t.IDTurno)).Descripcion);
            Assert.Contains(Programa.Ok<List<Turno>>(await _p.Get("/Turnos/LeerTurnos")), x => x.IDTurno == t.IDTurno);
            // An IdT2 of 0 is stored as no second shift, so it reads back as null.
            var j = await Jornada(t.IDTurno, 0);
            Assert.Equal(((int?)t.IDTurno, (int?)null), (j.IdT1, j.IdT2));
            Assert.Equal(j.Descripcion, Programa.Ok<Jornada>(await _p.Get("/Turnos/LeerJornadaXId?idJornada=" + j.IDJornada)).Descripcion);
            Assert.Contains(Programa.Ok<List<Jornada>>(await _p.Get("/Turnos/LeerJornadas")), x => x.IDJornada == j.IDJornada);
            t.TipoTrans = TTipoTransaccion.Borrado;
            // A delete answers with id 0, and reading the id afterwards also gives 0.
            Assert.Equal(0, Programa.Ok<Turno>(await _p.Post("/Turnos/ProcesarTurno", t)).IDTurno);
            Assert.Equal(0, Programa.Ok<Turno>(await _p.Get("/Turnos/LeerTurnoXId?idTurno=" + t.IDTurno)).IDTurno);
        }

        [Fact]
        public async Task J29_fichajes_por_empleado_y_fecha_y_su_localizacion()
        {
            var a = await Empleado(); var b = await Empleado();
            var t1 = await Fichar(a.IDEmpleado, "2031-03-03 08:00");
            // These two punches sit on each side of midnight at the end of the range, so the test
            // can check where the range stops.
            await Fichar(a.IDEmpleado, "2031-03-04 23:59"); await Fichar(a.IDEmpleado, "2031-03-05 00:00");
            await Fichar(b.IDEmpleado, "2031-03-04 09:00");
            // The response fills in the employee's full name and keeps the latitude exactly.
            Assert.Equal((a.Nombre + " Sanz", 43.1m), (t1.Empleado, t1.Latitud));
            var c = new TiempoConsulta { IdEmpleado = a.IDEmpleado, FechaInicio = new DateTime(2031, 3, 3), FechaFin = new DateTime(2031, 3, 4) };
            var propios = Programa.Ok<List<TiempoJor>>(await _p.Post("/Turnos/LeerTiemposXFechaIdEmpleado", c));
            // Ascending by time, and the range includes the whole of FechaFin's day up to 23:59
            // but not the following midnight.
            Assert.Equal(new[] { "03 08:00", "04 23:59" }, propios.Select(x => x.Hora.ToString("dd HH:mm")));
            // The date-only read returns other employees' punches too, within the same bounds.
            var todos = Programa.Ok<List<TiempoJor>>(await _p.Post("/Turnos/LeerTiemposXFecha", c));
            Assert.Contains(todos, x => x.IdEmpleado == b.IDEmpleado);
            Assert.DoesNotContain(todos, x => x.Hora.Day == 5);
            // Updating the location answers 204 No Content, and the special characters come back
            // unchanged.
            var r = await _p.Post("/Turnos/TiempoList_ActualizarLoc", new[] { new TiempoJor { IDTiempo = t1.IDTiempo, Localizacion = "Calle A & <B>" } });
            Assert.Equal(HttpStatusCode.NoContent, r.Estado);
            Assert.Equal("Calle A & <B>", Programa.Ok<List<TiempoJor>>(await _p.Post("/Turnos/LeerTiemposXFechaIdEmpleado", c))[0].Localizacion);
        }

        [Fact]
        public async Task Fichaje_sin_hora_toma_la_actual_al_modificar_conserva_creacion_y_se_borra()
        {
            var e = await Empleado();
            var t = await Fichar(e.IDEmpleado, null);
            // The server-chosen time lands within a day of now, and Creacion is filled in.
            Assert.True((DateTime.Now - t.Hora).Duration() < TimeSpan.FromDays(1) && t.Creacion.Year > 2000);
            var m = await Fichar(e.IDEmpleado, "2031-03-03 10:00", 0, t.IDTiempo);
            // Modifying keeps the id and the creation time and changes only the punch time.
            Assert.Equal((t.IDTiempo, t.Creacion, 10), (m.IDTiempo, m.Creacion, m.Hora.Hour));
            Assert.Equal(0, (await Fichar(e.IDEmpleado, "2031-03-03 10:00", TTipoTransaccion.Borrado, t.IDTiempo)).IDTiempo);
        }

        [Fact]
        public async Task J30_semanas_y_calendarios_un_dia_por_fila_con_jornada_ausencia_y_fichajes()
        {
            // A range from Wednesday to the next Monday touches two ISO weeks, and each comes back
            // as a full Monday-to-Sunday span.
            var s = Programa.Ok<List<SemanaAno>>(await _p.Post("/Turnos/LeerSemanasAno", new TiempoConsulta { FechaInicio = L.AddDays(2), FechaFin = L.AddDays(7) }));
            Assert.Equal(new[] { (10, L, L.AddDays(6)), (11, L.AddDays(7), L.AddDays(13)) }, s.Select(x => (x.NS, x.FI, x.FF)));
            var e = await Empleado();
            // The two shifts add up to 360 + 180 = 540 planned minutes.
            var j = await Jornada((await Turno("08:00", "14:00")).IDTurno, (await Turno("15:00", "18:00")).IDTurno);
            // Week 10 covers Monday and Tuesday, while week 11 covers only Monday.
            await Rotativo(e.IDEmpleado, 10, 2031, j.IDJornada, j.IDJornada);
            await Rotativo(e.IDEmpleado, 11, 2031, j.IDJornada);
            // Monday's punches pair as 08:00–14:30 (390 minutes) and 15:00–18:00 (180 minutes),
            // 570 in total; the next Monday gets a single 09:00 punch.
            foreach (var h in new[] { "03 08:00", "03 14:30", "03 15:00", "03 18:00", "10 09:00" })
                await Fichar(e.IDEmpleado, "2031-03-" + h);
            var tipo = Programa.Ok<TipoAusencia>(await _p.Post("/Ausencias/ProcesarTipoAusencia", new { Descripcion = "Baja" + U(), Activo = true, TipoTrans = 1 }));
            // An approved absence on Tuesday, the day after L.
            Programa.Ok<Ausencia>(await _p.Post("/Ausencias/ProcesarAusencia", new Ausencia { IdEmpleado = e.IDEmpleado,
                IdTipoAusencia = tipo.IDTipoAusencia, Estado = "A", FechaIni = L.AddDays(1), FechaFin = L.AddDays(1), TipoTrans = TTipoTransaccion.Insercion }));
            // All three calendar actions must give the same rows for this employee.
            foreach (var accion in new[] { "LeerCalendarioJornada", "LeerCalendarioJornadaRotativo", "LeerCalendarioJornadaRotativoEmpleado" })
            {
                var c = await Calendario(accion, e.IDEmpleado, L, L.AddDays(7));
                // Eight rows, one per day from L through L + 7 inclusive.
                Assert.Equal(Enumerable.Range(0, 8).Select(i => L.AddDays(i)), c.Select(x => x.Fecha));
                var d = c.Select(x => (x.Dia, x.Horario, (int)x.MinutosJornada, (int)x.MinutosTrabajados, x.DifMinutos, x.HorasTrabajadas, x.MinutosHE, x.HorasExtra, x.Ausencia)).ToList();
                // 570 worked against 540 planned gives +30, shown as 30 extra minutes and as
                // "09:30" worked.
                Assert.Equal(("Lunes", "08:00-14:00 / 15:00-18:00", 540, 570, 30, "09:30", 30, "00:30", (string)null), d[0]);
                // On the absence day the schedule text stays, but planned minutes drop to 0 and
                // the absence type is named.
                Assert.Equal(("Martes", "08:00-14:00 / 15:00-18:00", 0, 0, 0, (string)null, 0, "00:00", tipo.Descripcion), d[1]);
                // Wednesday has no plan assigned, so every field is empty or zero.
                Assert.Equal(("Miércoles", (string)null, 0, 0, 0, (string)null, 0, "00:00", (string)null), d[2]);
                // A lone 09:00 punch forms no pair, so nothing counts as worked and the difference
                // is −540.
                Assert.Equal(("Lunes", "08:00-14:00 / 15:00-18:00", 540, 0, -540, "00:00", 0, "00:00", (string)null), d[7]);
                Assert.True(c.All(x => x.IDEmpleado == e.IDEmpleado && x.Empleado == e.Nombre + " Sanz"));
            }
        }

        [Fact]
        public async Task Calendario_empleado_da_inicio_y_fin_del_dia_con_turno_nocturno_flexible()
        {
            var e = await Empleado();
            // The overnight shift is flexible and set to 7.5 hours, so planned minutes are 450
            // rather than the 480 between its clock times.
            var j = await Jornada((await Turno("22:00", "06:00", true, 7.5m)).IDTurno);
            await Rotativo(e.IDEmpleado, 10, 2031, j.IDJornada);
            var c = await Calendario("LeerCalendarioJornadaRotativoEmpleado", e.IDEmpleado, L, L.AddDays(1));
            // The start is L plus 22 hours and the end is L plus 30 hours, which is 06:00 the next
            // morning.
            Assert.Equal(((DateTime?)L.AddHours(22), (DateTime?)L.AddHours(30), true, (int?)450), (c[0].HoraInicio, c[0].HoraFin, c[0].Flexible, c[0].MinutosJornada));
            Assert.Equal(((DateTime?)null, (DateTime?)null, false), (c[1].HoraInicio, c[1].HoraFin, c[1].Flexible));
            // A query without dates is answered with 409.
            Assert.Equal(HttpStatusCode.Conflict, (await _p.Post("/Turnos/LeerCalendarioJornada", new { IdEmpleado = e.IDEmpleado })).Estado);
        }

        [Fact]
        public async Task Calendarios_emparejan_los_fichajes_de_un_turno_de_noche_en_el_dia_en_que_empieza()
        {
            var e = await Empleado();
            // The overnight shift is not flexible and lasts 480 minutes, from 22:00 to 06:00.
            var j = await Jornada((await Turno("22:00", "06:00")).IDTurno);
            await Rotativo(e.IDEmpleado, 10, 2031, j.IDJornada, j.IDJornada);
            // Each 22:00 punch pairs with the 06:00 punch of the next day.
            foreach (var h in new[] { "03 22:00", "04 06:00", "04 22:00", "05 06:00" })
                await Fichar(e.IDEmpleado, "2031-03-" + h);
            foreach (var accion in new[] { "LeerCalendarioJornada", "LeerCalendarioJornadaRotativo", "LeerCalendarioJornadaRotativoEmpleado" })
            {
                var c = await Calendario(accion, e.IDEmpleado, L, L.AddDays(1));
                // Each night's pair counts on the day the shift starts, so both days show 480
                // worked and no extra time.
                Assert.All(c, x => Assert.Equal((480, 480, 0, 0), ((int)x.MinutosJornada, (int)x.MinutosTrabajados, x.DifMinutos, x.MinutosHE)));
            }
            // Querying only Tuesday still finds 480, because the pairing uses the Wednesday 06:00
            // punch outside the range.
            Assert.Equal(480, (await Calendario("LeerCalendarioJornada", e.IDEmpleado, L.AddDays(1), L.AddDays(1))).Single().MinutosTrabajados);
        }

        [Fact]
        public async Task Calendarios_dan_el_festivo_del_calendario_del_centro_del_empleado()
        {
            // A random centre id, also used as its holiday-calendar id in the rows below.
            int centro = new Random().Next(100000, 999999);
            var e = Programa.Ok<Empleado>(await _p.Post("/Empleados/ProcesarEmpleado", new { Nombre = "Eva" + U(), IdCentro = centro, TipoTrans = 1 }));
            // The centre row and the holidays are written with SQL through Programa.Sql.
            _p.Sql($"INSERT INTO RRHH.Centro (IDCentro, IdCalendarioFestivo) VALUES ({centro}, {centro})");
            // The holiday on the centre's calendar covers Tuesday and Wednesday; the one on the
            // next calendar id falls on Monday and must not appear.
            _p.Sql($"INSERT INTO RRHH.DiaFestivo (IdCalendarioFestivo, Descripcion, FechaInicio, FechaFin) VALUES ({centro}, 'San José', '2031-03-04', '2031-03-05'), ({centro + 1}, 'Otro', '2031-03-03', '2031-03-03')");
            var c = await Calendario("LeerCalendarioJornada", e.IDEmpleado, L, L.AddDays(3));
            // Four days from L: only the two days covered by the centre's holiday carry its name.
            Assert.Equal(new[] { null, "San José", "San José", null }, c.Select(x => x.DiaFestivo));
        }

        [Fact]
        public async Task Verificar_horario_toma_el_turno_de_ayer_que_pasa_de_la_medianoche_mientras_dura()
        {
            // Now is read once so that "today" and "yesterday" stay consistent across the
            // assertions.
            var hoy = DateTime.Now;
            // A shift from 23:59 to 23:58 spans almost a full day and crosses midnight.
            var t = await Turno("23:59", "23:58");
            var j = await Jornada(t.IDTurno);
            var ayer = hoy.Date.AddDays(-1);
            var r = await Rotativo18100(ayer, j.IDJornada);
            try
            {
                // An empty employee is posted, yet the check reads employee 18100, which gets
                // yesterday's plan whose shift is still running.
                var d = Programa.Ok<DatosHorario>(await _p.Post("/VerificarHorario/VerificarHorario", new Empleado()));
                // HI is yesterday at 23:59 (1439 minutes) and HF is today at 23:58 (1438 minutes).
                Assert.Equal((j.Descripcion, t.Descripcion, (DateTime?)ayer.AddMinutes(1439), (DateTime?)hoy.Date.AddMinutes(1438), true), (d.Jornada, d.Turno, d.HI, d.HF, d.EnHorario));
            }
            finally
            {
                // Deleting the schedule in the finally block stops yesterday's plan from remaining
                // on employee 18100 for later runs.
                r.TipoTrans = TTipoTransaccion.Borrado;
                Programa.Ok<TurnoRotativo>(await _p.Post("/Turnos/ProcesarTurnoRotativo", r));
            }
        }

        [Fact]
        public async Task J31_turno_rotativo_por_empleado_y_por_departamento_sin_duplicar_el_periodo()
        {
            // A random department means the department listing below contains only these two
            // employees.
            int dep = new Random().Next(100000, 999999);
            var a = await Empleado(dep); var b = await Empleado(dep);
            var j = await Jornada((await Turno("08:00", "15:00")).IDTurno);
            var r = await Rotativo(a.IDEmpleado, 12, 2031, j.IDJornada);
            Assert.Equal((a.Nombre + " Sanz", 2031, (int?)j.IDJornada), (r.NombreCompleto, r.Año, r.IdJornadaLunes));
            // Posting the same employee and week again returns the same id, with Monday cleared
            // and Tuesday set.
            var r2 = await Rotativo(a.IDEmpleado, 12, 2031, null, j.IDJornada);
            Assert.Equal((r.IDTurnoRotativo, (int?)null, (int?)j.IDJornada), (r2.IDTurnoRotativo, r2.IdJornadaLunes, r2.IdJornadaMartes));
            var l = Programa.Ok<TurnoRotativo>(await _p.Get($"/Turnos/LeerTurnosRotativosXIdEmpleadoEnPeriodo?idEmpleado={a.IDEmpleado}&periodo=S&nPeriodo=12&ano=2031"));
            Assert.Equal((r.IDTurnoRotativo, (int?)j.IDJornada), (l.IDTurnoRotativo, l.IdJornadaMartes));
            // A week with no schedule answers with an empty entity whose id is 0.
            Assert.Equal(0, Programa.Ok<TurnoRotativo>(await _p.Get($"/Turnos/LeerTurnosRotativosXIdEmpleadoEnPeriodo?idEmpleado={a.IDEmpleado}&periodo=S&nPeriodo=13&ano=2031")).IDTurnoRotativo);
            var g = Programa.Ok<List<TurnoRotativo>>(await _p.Get($"/Turnos/LeerTurnosRotativosXIdDepartamentoYCentroEnPeriodo?idDepartamento={dep}&periodo=S&nPeriodo=12&ano=2031"));
            // The department list also returns employees with no schedule, with id 0 and the
            // requested period filled in; ordering by id == 0 puts the saved row first.
            Assert.Equal(new[] { (a.IDEmpleado, r.IDTurnoRotativo, "S", (int?)12), (b.IDEmpleado, 0, "S", 12) },
                g.OrderBy(x => x.IDTurnoRotativo == 0).Select(x => (x.IdEmpleado, x.IDTurnoRotativo, x.Periodo, x.NumeroPeriodo)));
            r2.TipoTrans = TTipoTransaccion.Borrado;
            Assert.Equal(0, Programa.Ok<TurnoRotativo>(await _p.Post("/Turnos/ProcesarTurnoRotativo", r2)).IDTurnoRotativo);
        }

        [Fact]
        public async Task J32_cerrar_el_periodo_abre_otro_y_borrar_el_ultimo_reabre_el_anterior()
        {
            // The active closing is shared across runs, so one is created only when none is open.
            var a = Programa.Ok<CierreTurno>(await _p.Get("/Turnos/LeerCierreActivo"));
            if (a.IDCierreTurno == 0)
                a = Programa.Ok<CierreTurno>(await _p.Post("/Turnos/ProcesarCierre", new CierreTurno { Descripcion = "C" + U(), FechaInicio = new DateTime(2031, 1, 1) }));
            Assert.Null(a.FechaFin);
            string nd = "C" + U();
            // Closing a with an end date returns the new open period, built from NDescripcion and
            // NFecha.
            var n = Programa.Ok<CierreTurno>(await _p.Post("/Turnos/CerrarCierreTurno", new ParametrosCierreTurno { IdCierreTurno = a.IDCierreTurno,
                Fecha = new DateTime(2031, 3, 31), NDescripcion = nd, NFecha = new DateTime(2031, 4, 1) }));
            Assert.Equal((nd, new DateTime(2031, 4, 1), (DateTime?)null), (n.Descripcion, n.FechaInicio, n.FechaFin));
            Assert.Equal(n.IDCierreTurno, Programa.Ok<CierreTurno>(await _p.Get("/Turnos/LeerCierreActivo")).IDCierreTurno);
            var cierres = Programa.Ok<List<CierreTurno>>(await _p.Get("/Turnos/LeerCierres"));
            // The earlier period now carries the end date it was closed with.
            Assert.Equal((a.Descripcion, new DateTime(2031, 3, 31)), cierres.Where(x => x.IDCierreTurno == a.IDCierreTurno).Select(x => (x.Descripcion, x.FechaFin.Value)).Single());
            // A period that is no longer open can neither be closed again nor deleted; both calls
            // answer 409 with the same message.
            foreach (var r in new[] { await _p.Post("/Turnos/CerrarCierreTurno", new ParametrosCierreTurno { IdCierreTurno = a.IDCierreTurno,
                Fecha = new DateTime(2031, 3, 31), NFecha = new DateTime(2031, 4, 1) }), await _p.Post("/Turnos/BorrarUltimoCierre", a) })
                Assert.Equal((HttpStatusCode.Conflict, "El cierre no es el abierto"), r);
            // Deleting the latest period reopens the earlier one, so its FechaFin is null again.
            var re = Programa.Ok<CierreTurno>(await _p.Post("/Turnos/BorrarUltimoCierre", n));
            Assert.Equal((a.IDCierreTurno, a.Descripcion, (DateTime?)null), (re.IDCierreTurno, re.Descripcion, re.FechaFin));
            Assert.DoesNotContain(Programa.Ok<List<CierreTurno>>(await _p.Get("/Turnos/LeerCierres")), x => x.IDCierreTurno == n.IDCierreTurno);
        }

        [Fact]
        public async Task J33_verificar_horario_con_la_jornada_de_hoy_del_empleado_dado()
        {
            // A null body is answered with 409 and the missing-parameters message.
            Assert.Equal((HttpStatusCode.Conflict, "Error, faltan parámetros"), await _p.Post("/VerificarHorario/VerificarHorario", null));
            var hoy = DateTime.Now;
            // A shift from 00:00 to 00:00 covers the whole day, from today's midnight to
            // tomorrow's.
            var t = await Turno("00:00", "00:00");
            var j = await Jornada(t.IDTurno);
            await Rotativo18100(hoy, j.IDJornada);
            // The response echoes the id and NIF sent in the body, along with the names of today's
            // plan and shift.
            var d = Programa.Ok<DatosHorario>(await _p.Post("/VerificarHorario/VerificarHorario", new Empleado { IDEmpleado = 18100, NIF = "12345678Z" }));
            Assert.Equal((18100, "12345678Z", j.Descripcion, t.Descripcion, (DateTime?)hoy.Date, (DateTime?)hoy.Date.AddDays(1), true), (d.IdEmpleado, d.NIF, d.Jornada, d.Turno, d.HI, d.HF, d.EnHorario));
            // An employee sent without a NIF gets the NIF value asserted here in the response.
            d = Programa.Ok<DatosHorario>(await _p.Post("/VerificarHorario/VerificarHorario", new Empleado { IDEmpleado = 5 }));
            Assert.Equal((5, "00000000T"), (d.IdEmpleado, d.NIF));
        }
    }
}
