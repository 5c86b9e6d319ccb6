/*
 * Wraps the RRHH stored procedures that read and write Turno, Jornada, TiempoJor, SemanaAno,
 * DatosCalendarioJornada, TurnoRotativo and CierreTurno records, plus one schedule check for an
 * Empleado. Every public method follows one pattern. It builds a SqlParameter array and has
 * SQLHelper.PrepareCommand create a stored-procedure command on the shared connection. It then
 * opens a reader with CommandBehavior.CloseConnection, maps rows through the inherited Asigna
 * helpers, and calls CerrarObjetosDeBaseDatos in a finally block. The Procesar methods and
 * BorrarUltimoCierre send the whole entity as one XML string and return the first row the
 * procedure gives back, mapped by a private Rellenar method. The connection, command and reader
 * live in instance fields, so calls on one instance must run one after another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using lanbeTor.Entidades;
using dsCore.Comun;
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// Inherits _conexion, _cmd, _reader, the Asigna column readers and CerrarObjetosDeBaseDatos
    /// from BaseDataAccess, since none of them is declared here. Each public method overwrites _cmd
    /// and _reader, so a second call started before the first finishes would replace the reader the
    /// first one is still mapping.
    /// </summary>
    public class TurnoDA : BaseDataAccess
    {
        /// <summary>
        /// Only constructs the connection from the "DefaultConnection" connection string; nothing
        /// in this class opens it directly. The same SqlConnection object is reused by every method
        /// of this instance, and CloseConnection on each reader closes it again when that reader is
        /// closed.
        /// </summary>
        public TurnoDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Sends the Turno as XML to RRHH.Turno_Procesar and returns the row the procedure answers
        /// with, not the object passed in. Callers should read the returned IDTurno rather than the
        /// input's.
        /// </summary>
        public Turno ProcesarTurno(Turno turno)
        {
            var res = new Turno();

            try
            {
                // The whole entity travels as one serialized string, so the XML element names
                // produced by Ayudas.SerializarACadenaXML must match what the procedure parses;
                // renaming a Turno property changes that XML.
                SqlParameter[] parametros = { new SqlParameter("TurnoXML", Ayudas.SerializarACadenaXML(turno)) };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.Turno_Procesar", parametros);

                // CloseConnection ties the connection's lifetime to the reader, so whatever closes
                // the reader also closes _conexion and leaves it ready for the next call.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Only the first result row is mapped. If the procedure returns no row, res stays
                // the freshly constructed Turno rather than null.
                this.RellenarTurno(res);
            }
            finally
            {
                // Runs even when ExecuteReader or a column read throws, so the shared command and
                // reader are released before the exception reaches the caller.
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Returns every row of RRHH.LeerTurnos as a Turno, or an empty list when there are none;
        /// it never returns null.
        /// </summary>
        public List<Turno> LeerTurnos()
        {
            var res = new List<Turno>();

            try
            {
                // The procedure takes no arguments, but an empty array is still passed so
                // PrepareCommand receives the same shape as in every other call.
                SqlParameter[] parametros =
                {

                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerTurnos", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // HI and HF are taken as raw values and turned into text before parsing, so
                    // this works whatever .NET type the column yields, provided its text parses
                    // under the current culture. A time-only value such as "08:30:00" parses to
                    // today's date at 08:30. A NULL arrives as DBNull, whose text is empty, and
                    // DateTime.Parse throws FormatException on it.
                    int ordinal = _reader.GetOrdinal("HI");
                    object dato = _reader.GetValue(ordinal);
                    DateTime hi = System.DateTime.Parse(dato.ToString());
                    ordinal = _reader.GetOrdinal("HF");
                    dato = _reader.GetValue(ordinal);
                    DateTime hf = System.DateTime.Parse(dato.ToString());
                    // The remaining columns go through the inherited Asigna helpers by column
                    // name. The Null variants are used for PermitoHoras and CantidadHoras, so
                    // those two columns may hold NULL.
                    res.Add(new Turno()
                    {
                        IDTurno = AsignaEntero("IDTurno"),
                        Descripcion = AsignaCadena("Descripcion"),
                        HI = hi,
                        HF = hf,
                        HorarioFlexible = AsignaBool("HorarioFlexible"),
                        PermitoHoras = AsignaCadenaNull("PermitoHoras"),
                        CantidadHoras = AsignaDecimalNull("CantidadHoras"),
                    });
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Looks up one Turno by id. An id with no row returns an empty Turno, so callers test its
        /// fields rather than comparing with null.
        /// </summary>
        public Turno LeerTurnoXId(int idTurno)
        {
            var res = new Turno();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idTurno", idTurno)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerTurnoXId", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarTurno(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Same XML round trip as ProcesarTurno, for a Jornada through RRHH.Jornada_Procesar. The
        /// returned object comes from the procedure's first result row.
        /// </summary>
        public Jornada ProcesarJornada(Jornada jornada)
        {
            var res = new Jornada();

            try
            {
                SqlParameter[] parametros = { new SqlParameter("JornadaXML", Ayudas.SerializarACadenaXML(jornada)) };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.Jornada_Procesar", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarJornada(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Maps each row to a Jornada; IdT1, IdT2 and IdT3 are read as nullable ints, so a Jornada
        /// may reference fewer than three Turno ids.
        /// </summary>
        public List<Jornada> LeerJornadas()
        {
            var res = new List<Jornada>();

            try
            {
                SqlParameter[] parametros =
                {

                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerJornadas", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    res.Add(new Jornada()
                    {
                        IDJornada = AsignaEntero("IDJornada"),
                        Descripcion = AsignaCadena("Descripcion"),
                        IdT1 = AsignaEnteroNull("IdT1"),
                        IdT2 = AsignaEnteroNull("IdT2"),
                        IdT3 = AsignaEnteroNull("IdT3"),
                    });
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// One Jornada by id. With no matching row, the empty Jornada built above is returned
        /// unchanged.
        /// </summary>
        public Jornada LeerJornadaXId(int idJornada)
        {
            var res = new Jornada();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idJornada", idJornada)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerJornadaXId", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarJornada(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public List<TiempoJor> LeerTiemposXFechaIdEmpleado(int idEmpleado, DateTime fechaIni, DateTime fechaFin)
        {
            var res = new List<TiempoJor>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaIni", fechaIni),
                    new SqlParameter("@fechaFin", fechaFin)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerTiemposXFechaIdEmpleado", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Every column here uses a non-nullable Asigna helper, including Latitud,
                    // Longitud and IdTipoAusencia, so how NULLs in those columns come out depends
                    // on the base-class helpers.
                    res.Add(new TiempoJor()
                    {
                        IDTiempo = AsignaEntero("IDTiempo"),
                        Hora = AsignaFecha("Hora"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Empleado = AsignaCadena("Empleado"),
                        Accion = AsignaCadena("Accion"),
                        Latitud = AsignaDecimal("Latitud"),
                        Longitud = AsignaDecimal("Longitud"),
                        Localizacion = AsignaCadena("Localizacion"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Creacion = AsignaFecha("Creacion"),
                        Dispositivo = AsignaCadena("Dispositivo")
                    });
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public List<TiempoJor> LeerTiemposXFecha(int idEmpleado, DateTime fechaIni, DateTime fechaFin)
        {
            var res = new List<TiempoJor>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaIni),
                    new SqlParameter("@fechaFin", fechaFin)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerTiemposXFecha", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    res.Add(new TiempoJor()
                    {
                        IDTiempo = AsignaEntero("IDTiempo"),
                        Hora = AsignaFecha("Hora"),
                        IdEmpleado = AsignaEntero("IdEmpleado"),
                        Empleado = AsignaCadena("Empleado"),
                        Accion = AsignaCadena("Accion"),
                        Latitud = AsignaDecimal("Latitud"),
                        Longitud = AsignaDecimal("Longitud"),
                        Localizacion = AsignaCadena("Localizacion"),
                        IdTipoAusencia = AsignaEntero("IdTipoAusencia"),
                        Creacion = AsignaFecha("Creacion"),
                        Dispositivo = AsignaCadena("Dispositivo")
                    });
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Sends a TiempoJor as XML to RRHH.Tiempo_Procesar and maps the first returned row,
        /// Dispositivo included, into a new object.
        /// </summary>
        public TiempoJor ProcesarTiempo(TiempoJor tiempo)
        {
            var res = new TiempoJor();

            try
            {
                SqlParameter[] parametros = { new SqlParameter("TiempoXML", Ayudas.SerializarACadenaXML(tiempo)) };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.Tiempo_Procesar", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarTiempo(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Serializes the whole list into one XML parameter, so the procedure receives every entry
        /// in a single call. Nothing is returned to the caller.
        /// </summary>
        public void TiempoList_ActualizarLoc(List<TiempoJor> tiempos)
        {
            try
            {
                SqlParameter[] parametros = { new SqlParameter("TiemposListXML", Ayudas.SerializarACadenaXML(tiempos)) };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.TiempoList_ActualizarLoc", parametros);

                // The reader is opened only to execute the procedure; no row is read, and any
                // result set is discarded when the finally block runs.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }
        }

        /// <summary>
        /// Returns the week rows between the two dates. The procedure name is spelled with "ñ"
        /// although the method name is not, and that name must match the database exactly.
        /// </summary>
        public List<SemanaAno> LeerSemanasAno(DateTime fechaIni, DateTime fechaFin)
        {
            var res = new List<SemanaAno>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@fechaIni", fechaIni),
                    new SqlParameter("@fechaFin", fechaFin)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerSemanasAño", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // NS is read as a byte, so the column must hold values from 0 to 255. FI and
                    // FF go through the non-nullable date helper.
                    res.Add(new SemanaAno()
                    {
                        NS = this.AsignaByte("NS"),
                        FI = this.AsignaFecha("FI"),
                        FF = this.AsignaFecha("FF"),
                    });
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Returns one DatosCalendarioJornada per row of RRHH.LeerCalendarioJornada for the
        /// employee and date range. DiaFestivo, Ausencia, Horario, HorasJornada and HorasTrabajadas
        /// are nullable text columns, while the minute counts and HorasExtra are read as
        /// non-nullable.
        /// </summary>
        public List<DatosCalendarioJornada> LeerCalendarioJornada(int idEmpleado, DateTime fechaInicio, DateTime fechaFin)
        {
            var res = new List<DatosCalendarioJornada>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerCalendarioJornada", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    DatosCalendarioJornada dato = new DatosCalendarioJornada();
                    dato.Fecha                                    = this.AsignaFecha("Fecha");
                    dato.IDEmpleado                               = this.AsignaEntero("IDEmpleado");
                    dato.Empleado                                 = this.AsignaCadena("Empleado");
                    dato.DiaFestivo                               = this.AsignaCadenaNull("DiaFestivo");
                    dato.Ausencia                                 = this.AsignaCadenaNull("Ausencia");
                    dato.Horario                                  = this.AsignaCadenaNull("Horario");
                    dato.MinutosJornada                           = this.AsignaEntero("MinutosJornada");
                    dato.MinutosTrabajados                        = this.AsignaEntero("MinutosTrabajados");
                    dato.DifMinutos                               = this.AsignaEntero("DifMinutos");
                    dato.HorasJornada                             = this.AsignaCadenaNull("HorasJornada");
                    dato.HorasTrabajadas                          = this.AsignaCadenaNull("HorasTrabajadas");
                    dato.MinutosHE                                = this.AsignaEntero("MinutosHE");
                    dato.HorasExtra                               = this.AsignaCadena("HorasExtra");
                    dato.Dia                                      = this.AsignaCadena("Dia");
                    res.Add(dato);
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Same parameters and the same fourteen-column mapping as LeerCalendarioJornada; only the
        /// procedure name differs. A column added to one method is not picked up by the other
        /// unless it is added there too.
        /// </summary>
        public List<DatosCalendarioJornada> LeerCalendarioJornadaRotativo(int idEmpleado, DateTime fechaInicio, DateTime fechaFin)
        {
            var res = new List<DatosCalendarioJornada>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerCalendarioJornadaRotativo", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    DatosCalendarioJornada dato = new DatosCalendarioJornada();
                    dato.Fecha                                    = this.AsignaFecha("Fecha");
                    dato.IDEmpleado                               = this.AsignaEntero("IDEmpleado");
                    dato.Empleado                                 = this.AsignaCadena("Empleado");
                    dato.DiaFestivo                               = this.AsignaCadenaNull("DiaFestivo");
                    dato.Ausencia                                 = this.AsignaCadenaNull("Ausencia");
                    dato.Horario                                  = this.AsignaCadenaNull("Horario");
                    dato.MinutosJornada                           = this.AsignaEntero("MinutosJornada");
                    dato.MinutosTrabajados                        = this.AsignaEntero("MinutosTrabajados");
                    dato.DifMinutos                               = this.AsignaEntero("DifMinutos");
                    dato.HorasJornada                             = this.AsignaCadenaNull("HorasJornada");
                    dato.HorasTrabajadas                          = this.AsignaCadenaNull("HorasTrabajadas");
                    dato.MinutosHE                                = this.AsignaEntero("MinutosHE");
                    dato.HorasExtra                               = this.AsignaCadena("HorasExtra");
                    dato.Dia                                      = this.AsignaCadena("Dia");
                    res.Add(dato);
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Extends the LeerCalendarioJornadaRotativo mapping with HoraInicio and HoraFin, both read
        /// as nullable dates, and the boolean Flexible. The procedure must return those three extra
        /// columns or the reads fail.
        /// </summary>
        public List<DatosCalendarioJornada> LeerCalendarioJornadaRotativoEmpleado(int idEmpleado, DateTime fechaInicio, DateTime fechaFin)
        {
            var res = new List<DatosCalendarioJornada>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@fechaInicio", fechaInicio),
                    new SqlParameter("@fechaFin", fechaFin)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerCalendarioJornadaRotativoEmpleado", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    DatosCalendarioJornada dato = new DatosCalendarioJornada();
                    dato.Fecha                                    = this.AsignaFecha("Fecha");
                    dato.IDEmpleado                               = this.AsignaEntero("IDEmpleado");
                    dato.Empleado                                 = this.AsignaCadena("Empleado");
                    dato.DiaFestivo                               = this.AsignaCadenaNull("DiaFestivo");
                    dato.Ausencia                                 = this.AsignaCadenaNull("Ausencia");
                    dato.Horario                                  = this.AsignaCadenaNull("Horario");
                    dato.MinutosJornada                           = this.AsignaEntero("MinutosJornada");
                    dato.MinutosTrabajados                        = this.AsignaEntero("MinutosTrabajados");
                    dato.DifMinutos                               = this.AsignaEntero("DifMinutos");
                    dato.HorasJornada                             = this.AsignaCadenaNull("HorasJornada");
                    dato.HorasTrabajadas                          = this.AsignaCadenaNull("HorasTrabajadas");
                    dato.MinutosHE                                = this.AsignaEntero("MinutosHE");
                    dato.HorasExtra                               = this.AsignaCadena("HorasExtra");
                    dato.Dia                                      = this.AsignaCadena("Dia");
                    dato.HoraInicio                               = this.AsignaFechaNull("HoraInicio");
                    dato.HoraFin                                  = this.AsignaFechaNull("HoraFin");
                    dato.Flexible                                 = this.AsignaBool("Flexible");

                    res.Add(dato);
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// idDepartamento, idCentro and nPeriodo are nullable. A null is passed as a null Value,
        /// which SqlClient sends as an unsupplied parameter, so the procedure's own default for it
        /// applies.
        /// </summary>
        public List<TurnoRotativo> LeerTurnosRotativosXIdDepartamentoYCentroEnPeriodo(int? idDepartamento, int? idCentro, string periodo, int? nPeriodo, int ano)
        {
            var res = new List<TurnoRotativo>();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idDepartamento", idDepartamento),
                    new SqlParameter("@idCentro", idCentro),
                    new SqlParameter("@periodo", periodo),
                    new SqlParameter("@nPeriodo", nPeriodo),
                    new SqlParameter("@ano", ano)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerTurnosRotativosXIdDepartamentoYCentroEnPeriodo", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // One TurnoRotativo per row, with one nullable Jornada id per weekday; a null
                    // weekday id means the row has no Jornada for that day.
                    res.Add(new TurnoRotativo()
                    {
                        IDTurnoRotativo                          = this.AsignaEntero("IDTurnoRotativo"),
                        IdEmpleado                               = this.AsignaEntero("IdEmpleado"),
                        Periodo                                  = this.AsignaCadena("Periodo"),
                        NumeroPeriodo                            = this.AsignaEnteroNull("NumeroPeriodo"),
                        Año                                      = this.AsignaEntero("Año"),
                        NombreCompleto                           = this.AsignaCadena("NombreCompleto"),
                        IdJornadaLunes                           = this.AsignaEnteroNull("IdJornadaLunes"),
                        IdJornadaMartes                          = this.AsignaEnteroNull("IdJornadaMartes"),
                        IdJornadaMiercoles                       = this.AsignaEnteroNull("IdJornadaMiercoles"),
                        IdJornadaJueves                          = this.AsignaEnteroNull("IdJornadaJueves"),
                        IdJornadaViernes                         = this.AsignaEnteroNull("IdJornadaViernes"),
                        IdJornadaSabado                          = this.AsignaEnteroNull("IdJornadaSabado"),
                        IdJornadaDomingo                         = this.AsignaEnteroNull("IdJornadaDomingo"),
                    });
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Returns the TurnoRotativo for one employee and period, or an empty TurnoRotativo when
        /// the procedure returns no row.
        /// </summary>
        public TurnoRotativo LeerTurnosRotativosXIdEmpleadoEnPeriodo(int idEmpleado, string periodo, int? nPeriodo, int ano)
        {
            var res = new TurnoRotativo();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idEmpleado", idEmpleado),
                    new SqlParameter("@periodo", periodo),
                    new SqlParameter("@nPeriodo", nPeriodo),
                    new SqlParameter("@ano", ano)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerTurnosRotativosXIdEmpleadoEnPeriodo", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Only the first row is considered; any further rows from the procedure are
                // ignored.
                if (_reader.Read())
                {
                    var dato = new TurnoRotativo()
                    {
                        IDTurnoRotativo                       = this.AsignaEntero("IDTurnoRotativo"),
                        IdEmpleado                            = this.AsignaEntero("IdEmpleado"),
                        Periodo                               = this.AsignaCadena("Periodo"),
                        NumeroPeriodo                         = this.AsignaEnteroNull("NumeroPeriodo"),
                        Año                                   = this.AsignaEntero("Año"),
                        NombreCompleto                        = this.AsignaCadena("NombreCompleto"),
                        IdJornadaLunes                        = this.AsignaEnteroNull("IdJornadaLunes"),
                        IdJornadaMartes                       = this.AsignaEnteroNull("IdJornadaMartes"),
                        IdJornadaMiercoles                    = this.AsignaEnteroNull("IdJornadaMiercoles"),
                        IdJornadaJueves                       = this.AsignaEnteroNull("IdJornadaJueves"),
                        IdJornadaViernes                      = this.AsignaEnteroNull("IdJornadaViernes"),
                        IdJornadaSabado                       = this.AsignaEnteroNull("IdJornadaSabado"),
                        IdJornadaDomingo                      = this.AsignaEnteroNull("IdJornadaDomingo"),
                    };

                    if (dato!= null)
                    {
                        res = dato;
                    }
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Sends the TurnoRotativo as XML to RRHH.TurnoRotativo_Procesar and maps the first
        /// returned row with RellenarTurnoRotativo.
        /// </summary>
        public TurnoRotativo ProcesarTurnoRotativo(TurnoRotativo turno)
        {
            var res = new TurnoRotativo();

            try
            {
                SqlParameter[] parametros = { new SqlParameter("TurnoRotativoXML", Ayudas.SerializarACadenaXML(turno)) };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.TurnoRotativo_Procesar", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarTurnoRotativo(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Lists every CierreTurno. FechaFin is nullable, so a CierreTurno whose FechaFin is null
        /// is one that has not been closed yet.
        /// </summary>
        public List<CierreTurno> LeerCierres()
        {
            var res = new List<CierreTurno>();

            try
            {
                SqlParameter[] parametros =
                {

                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerCierres", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    res.Add(new CierreTurno()
                    {
                        IDCierreTurno = AsignaEntero("IDCierreTurno"),
                        Descripcion = AsignaCadena("Descripcion"),
                        FechaInicio = AsignaFecha("FechaInicio"),
                        FechaFin = AsignaFechaNull("FechaFin"),
                    }); 
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Sends a CierreTurno as XML to RRHH.Cierre_Procesar and returns the first row it answers
        /// with, mapped by RellenarCierre.
        /// </summary>
        public CierreTurno ProcesarCierre(CierreTurno cierre)
        {
            var res = new CierreTurno();

            try
            {
                SqlParameter[] parametros = { new SqlParameter("CierreXML", Ayudas.SerializarACadenaXML(cierre)) };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.Cierre_Procesar", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarCierre(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }


        /// <summary>
        /// Passes the CierreTurno to close (idCierre with its descripcion and fecha) together with
        /// ndescripcion and nfecha for another one. The returned CierreTurno is whatever first row
        /// the procedure gives back.
        /// </summary>
        public CierreTurno CerrarCierreTurno(int idCierre, string descripcion, DateTime fecha, string ndescripcion, DateTime nfecha)
        {
            var res = new CierreTurno();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("@idCierre", idCierre),
                    new SqlParameter("@descripcion", descripcion),
                    new SqlParameter("@fecha", fecha),
                    new SqlParameter("@ndescripcion", ndescripcion),
                    new SqlParameter("@nfecha", nfecha)
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.CerrarCierreTurno", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarCierre(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Despite taking a full CierreTurno, this sends it as XML in the same CierreXML parameter
        /// that ProcesarCierre uses. It maps the first returned row into a new object.
        /// </summary>
        public CierreTurno BorrarUltimoCierre(CierreTurno cierre)
        {
            var res = new CierreTurno();

            try
            {
                SqlParameter[] parametros =
                {
                    new SqlParameter("CierreXML", Ayudas.SerializarACadenaXML(cierre))
                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.BorrarUltimoCierre", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarCierre(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Reads the single CierreTurno that RRHH.LeerCierreActivo returns. If there is none, the
        /// result is an empty CierreTurno, not null.
        /// </summary>
        public CierreTurno LeerCierreActivo()
        {
            var res = new CierreTurno();

            try
            {
                SqlParameter[] parametros =
                {

                };

                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure,
                    "RRHH.LeerCierreActivo", parametros);

                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                this.RellenarCierre(res);
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Expects _reader to have been just opened and not yet advanced. It moves to the first row
        /// and fills res from it, and leaves res untouched when there is no row. HI and HF are
        /// parsed through text as in LeerTurnos, so the same culture rules and DBNull exception
        /// apply.
        /// </summary>
        private void RellenarTurno(Turno res)
        {
            if (_reader.Read())
            {
                int ordinal = _reader.GetOrdinal("HI");
                object dato = _reader.GetValue(ordinal);
                DateTime hi = System.DateTime.Parse(dato.ToString());
                ordinal = _reader.GetOrdinal("HF");
                dato = _reader.GetValue(ordinal);
                DateTime hf = System.DateTime.Parse(dato.ToString());
                res.IDTurno = AsignaEntero("IDTurno");
                res.Descripcion = AsignaCadena("Descripcion");
                res.HI = hi;
                res.HF = hf;
                res.HorarioFlexible = AsignaBool("HorarioFlexible");
                res.PermitoHoras = AsignaCadenaNull("PermitoHoras");
                res.CantidadHoras = AsignaDecimalNull("CantidadHoras");
            }
        }

        /// <summary>
        /// Advances to the first row and copies it into the Jornada passed in. With no row, the
        /// caller's object keeps its initial values.
        /// </summary>
        private void RellenarJornada(Jornada res)
        {
            if (_reader.Read())
            {
                res.IDJornada = AsignaEntero("IDJornada");
                res.Descripcion = AsignaCadena("Descripcion");
                res.IdT1 = AsignaEnteroNull("IdT1");
                res.IdT2 = AsignaEnteroNull("IdT2");
                res.IdT3 = AsignaEnteroNull("IdT3");
            }
        }

        /// <summary>
        /// Advances to the first row and fills every TiempoJor field, Dispositivo included; with no
        /// row the object is left as it came in.
        /// </summary>
        private void RellenarTiempo(TiempoJor res)
        {
            if (_reader.Read())
            {
                res.IDTiempo = AsignaEntero("IDTiempo");
                res.Hora = AsignaFecha("Hora");
                res.IdEmpleado = AsignaEntero("IdEmpleado");
                res.Empleado = AsignaCadena("Empleado");
                res.Accion = AsignaCadena("Accion");
                res.Latitud = AsignaDecimal("Latitud");
                res.Longitud = AsignaDecimal("Longitud");
                res.Localizacion = AsignaCadena("Localizacion");
                res.IdTipoAusencia = AsignaEntero("IdTipoAusencia");
                res.Creacion = AsignaFecha("Creacion");
                res.Dispositivo = AsignaCadena("Dispositivo");
            }
        }

        /// <summary>
        /// Shared by ProcesarCierre, CerrarCierreTurno, BorrarUltimoCierre and LeerCierreActivo, so
        /// every procedure they call must return the four columns read here.
        /// </summary>
        private void RellenarCierre(CierreTurno res)
        {
            if (_reader.Read())
            {
                res.IDCierreTurno = AsignaEntero("IDCierreTurno");
                res.Descripcion = AsignaCadena("Descripcion");
                res.FechaInicio = AsignaFecha("FechaInicio");
                res.FechaFin = AsignaFechaNull("FechaFin");
            }
        }

        /// <summary>
        /// Unlike RellenarTiempo, this does not call Read, so the caller must already have the
        /// reader on a row. It fills the same fields except Dispositivo.
        /// </summary>
        private void RellenarTiempo2(TiempoJor res)
        {
            res.IDTiempo = AsignaEntero("IDTiempo");
            res.Hora = AsignaFecha("Hora");
            res.IdEmpleado = AsignaEntero("IdEmpleado");
            res.Empleado = AsignaCadena("Empleado");
            res.Accion = AsignaCadena("Accion");
            res.Latitud = AsignaDecimal("Latitud");
            res.Longitud = AsignaDecimal("Longitud");
            res.Localizacion = AsignaCadena("Localizacion");
            res.IdTipoAusencia = AsignaEntero("IdTipoAusencia");
            res.Creacion = AsignaFecha("Creacion");
        }

        /// <summary>
        /// Maps the current row into an Ausencia without advancing the reader; the caller must have
        /// called Read first.
        /// </summary>
        private void RellenarAusencia(Ausencia res)
        {
            res.IDAusencia = AsignaEntero("IDAusencia");
            res.IdTipoAusencia = AsignaEntero("IdTipoAusencia");
            res.IdEmpleado = AsignaEntero("IdEmpleado");
            res.IdBloque = AsignaEntero("IdBloque");
            res.Estado = AsignaCadena("Estado");
            res.RazonDenegado = AsignaCadena("RazonDenegado");
            res.FechaIni = AsignaFecha("FechaIni");
            res.FechaFin = AsignaFecha("FechaFin");
            res.FechaCreacion = AsignaFecha("FechaCreacion");
        }

        /// <summary>
        /// Maps the current row into a DiaFestivoCalendario without calling Read. The employee id
        /// is read from the column spelled "IDEmpleado".
        /// </summary>
        private void RellenarDiaFestivo(DiaFestivoCalendario res)
        {
            res.IDDiaFestivo = AsignaEntero("IDDiaFestivo");
            res.IdCalendarioFestivo = AsignaEntero("IdCalendarioFestivo");
            res.Descripcion = AsignaCadena("Descripcion");
            res.FechaInicio = AsignaFecha("FechaInicio");
            res.FechaFin = AsignaFecha("FechaFin");
            res.IdEmpleado = AsignaEntero("IDEmpleado");
        }

        /// <summary>
        /// Copies the current row into a SolicitudCalendario without calling Read. IdVerificados is
        /// read as text, while Verificaciones and NVerificaciones are ints.
        /// </summary>
        private void RellenarSolicitud(SolicitudCalendario res)
        {
            res.IDSolicitud = AsignaEntero("IDSolicitud");
            res.IdTipoSolicitud = AsignaEntero("IdTipoSolicitud");
            res.IdEmpleado = AsignaEntero("IdEmpleado");
            res.IdDepartamento = AsignaEntero("IdDepartamento");
            res.IdRol = AsignaEntero("IdRol");
            res.IdSupervisor = AsignaEntero("IdSupervisor");
            res.IdAusencia = AsignaEntero("IdAusencia");
            res.Descripcion = AsignaCadena("Descripcion");
            res.FechaCreacion = AsignaFecha("FechaCreacion");
            res.FechaInicio = AsignaFecha("FechaInicio");
            res.FechaFin = AsignaFecha("FechaFin");
            res.Dias = AsignaEntero("Dias");
            res.NVerificaciones = AsignaEntero("NVerificaciones");
            res.ReqAprobacion = AsignaBool("ReqAprobacion");
            res.EmailInformativo = AsignaBool("EmailInformativo");
            res.Verificaciones = AsignaEntero("Verificaciones");
            res.IdVerificados = AsignaCadena("IdVerificados");
            res.IdDenegado = AsignaEntero("IdDenegado");
            res.RazonDenegado = AsignaCadena("RazonDenegado");
            res.Estado = AsignaCadena("Estado");
            res.Libre = AsignaBool("Libre");
            res.ReqAprobacionSupervisor = AsignaBool("ReqAprobacionSupervisor");
            res.AprobacionSupervisor = AsignaBool("AprobacionSupervisor");
        }

        /// <summary>
        /// Advances to the first row and fills the TurnoRotativo with the same columns
        /// LeerTurnosRotativosXIdEmpleadoEnPeriodo reads inline; with no row, res is left
        /// unchanged.
        /// </summary>
        private void RellenarTurnoRotativo(TurnoRotativo res)
        {
            if (_reader.Read())
            {
                res.IDTurnoRotativo = AsignaEntero("IDTurnoRotativo");
                res.IdEmpleado = AsignaEntero("IdEmpleado");
                res.Periodo = AsignaCadena("Periodo");
                res.NumeroPeriodo = AsignaEnteroNull("NumeroPeriodo");
                res.Año = AsignaEntero("Año");
                res.NombreCompleto = AsignaCadena("NombreCompleto");
                res.IdJornadaLunes = AsignaEnteroNull("IdJornadaLunes");
                res.IdJornadaMartes = AsignaEnteroNull("IdJornadaMartes");
                res.IdJornadaMiercoles = AsignaEnteroNull("IdJornadaMiercoles");
                res.IdJornadaJueves = AsignaEnteroNull("IdJornadaJueves");
                res.IdJornadaViernes = AsignaEnteroNull("IdJornadaViernes");
                res.IdJornadaSabado = AsignaEnteroNull("IdJornadaSabado");
                res.IdJornadaDomingo = AsignaEnteroNull("IdJornadaDomingo");
            }
        }

        /// <summary>
        /// Comprueba al empleado, ahora, contra la jornada y el turno que tiene definidos.
        /// </summary>
        public DatosHorario VerificarHorario(Empleado empleado)
        {
            // DateTime.Now is captured once and used both as the result's Fecha and as @fecha, so
            // the returned time is exactly the instant the procedure checked. The employee's
            // IdEmpleado, NIF and NominaSemanal are copied before the query, so they come back
            // even when the procedure returns no row. A null empleado throws
            // NullReferenceException here, before any database call.
            var res = new DatosHorario { IdEmpleado = empleado.IDEmpleado, NIF = empleado.NIF, NominaSemanal = empleado.NominaSemanal, Fecha = DateTime.Now };
            try
            {
                SqlParameter[] parametros = { new SqlParameter("@idEmpleado", empleado.IDEmpleado), new SqlParameter("@fecha", res.Fecha) };
                _cmd = SQLHelper.PrepareCommand(_conexion, null, CommandType.StoredProcedure, "RRHH.VerificarHorario", parametros);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Only the first row is read. Without one, Jornada, Turno, HI, HF and EnHorario
                // keep the defaults of DatosHorario. HI and HF use the nullable date helper, so an
                // employee with no Turno times can still come back with a row.
                if (_reader.Read())
                {
                    res.Jornada = AsignaCadena("Jornada");
                    res.Turno = AsignaCadena("Turno");
                    res.HI = AsignaFechaNull("HI");
                    res.HF = AsignaFechaNull("HF");
                    res.EnHorario = AsignaBool("EnHorario");
                }
            }
            finally
            {
                this.CerrarObjetosDeBaseDatos();
            }
            return res;
        }
    }
}
