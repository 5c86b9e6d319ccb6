/*
 * Runs the RRHH stored procedures for notifications, recurring notifications, their hours and
 * logs, plus lookups of workdays and hour types, and maps the result rows into entity objects.
 * Each method builds an SqlParameter array, prepares a stored-procedure command on the shared
 * connection, executes a reader and releases everything in a finally block; most then map rows
 * with the inherited Asigna helpers. Entities being created are sent as a single XML string
 * produced by Ayudas.SerializarACadenaXML. When a procedure returns two result sets, the method
 * reads them in a fixed order and calls NextResult between them. The command and reader are
 * instance fields, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using dsCore2.DataAccess;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

using dsCore.Comun;
using lanbeTor.Entidades;

namespace lanbeTor.DataAccess
{
    /// <summary>
    /// The connection, command and reader are fields inherited from BaseDataAccess. Every method
    /// overwrites _cmd and _reader, so one instance can serve only one call at a time.
    /// </summary>
    public class NotificacionDA : BaseDataAccess
    {
        /// <summary>
        /// Only builds the connection from the DefaultConnection string and does not open it here.
        /// The same SqlConnection object is reused by every method of this instance.
        /// </summary>
        public NotificacionDA(IConfiguration configuration)
        {
            _conexion = new SqlConnection(
               configuration.GetConnectionString("DefaultConnection"));
        }

        /// <summary>
        /// Devuelve notificaciones y el número total de paginas que le corresponden a ese empleado
        /// </summary>
        public PaginaNotificacion LeerNotificacionesXIdEmpleadoPaginado(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag)
        {
            // Returned as constructed if the second result set has no row, so callers can get an
            // object whose page count and list this method never set.
            PaginaNotificacion res = new PaginaNotificacion();

            List<Notificacion> notificaciones = new List<Notificacion>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[5];
                parameters[0] = new SqlParameter("@idEmpleado", idEmpleado);
                // The date bounds go to the procedure as text and are not parsed here, so the
                // server side decides how they are interpreted.
                parameters[1] = new SqlParameter("@fechaInicio", fechaInicio);
                parameters[2] = new SqlParameter("@fechaFin", fechaFin);
                parameters[3] = new SqlParameter("@pagina", pagina);
                parameters[4] = new SqlParameter("@tampag", tampag);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerNotificacionesXIdEmpleadoPaginado", parameters);
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // reader also closes the connection.
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // The first result set has one row per notification on the requested page. An
                // empty page leaves the list empty.
                while (_reader.Read())
                {
                    Notificacion noti = new Notificacion()
                    {
                        IDNotificacion = AsignaEntero("IDNotificacion"),
                        IdCreador = AsignaEntero("IdCreador"),
                        Asunto = AsignaCadena("Asunto"),
                        Mensaje = AsignaCadena("Mensaje"),
                        IdsRoles = AsignaCadena("IdsRoles"),
                        IdsDepartamentos = AsignaCadena("IdsDepartamentos"),
                        IdsEmpleados = AsignaCadena("IdsEmpleados"),
                        Creacion = AsignaFecha("Creacion"),
                    };
                    notificaciones.Add(noti);
                }

                // The page count comes back as a second result set. NextResult may only be called
                // once the first set is fully consumed, which the loop above guarantees.
                _reader.NextResult();
                // The collected list is attached only here, together with the page count. If the
                // count row is missing, the notifications read above are not returned.
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                    res.Notificaciones = notificaciones;
                }

            }
            finally
            {
                // Runs on success and on any exception, so the base-class cleanup happens on every
                // path. Exceptions still propagate to the caller.
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Devuelve notificaciones recurrentes y el número total de paginas que le corresponden a ese empleado
        /// </summary>
        public PaginaNotificacionRec LeerNotificacionesRecXIdEmpleadoPaginado(int idEmpleado, string fechaInicio, string fechaFin, int pagina, int tampag)
        {
            // Has the same two-result-set shape as the non-recurring read, but each row also
            // carries schedule fields.
            PaginaNotificacionRec res = new PaginaNotificacionRec();

            List<NotificacionRec> notificaciones = new List<NotificacionRec>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[5];
                parameters[0] = new SqlParameter("@idEmpleado", idEmpleado);
                parameters[1] = new SqlParameter("@fechaInicio", fechaInicio);
                parameters[2] = new SqlParameter("@fechaFin", fechaFin);
                parameters[3] = new SqlParameter("@pagina", pagina);
                parameters[4] = new SqlParameter("@tampag", tampag);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerNotificacionesRecXIdEmpleadoPaginado", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // FechaFin is read with the nullable helper, so a recurring notification may
                    // have no end date. Meses and Dias are kept as strings exactly as returned.
                    NotificacionRec noti = new NotificacionRec()
                    {
                        IDNotificacionRec = AsignaEntero("IDNotificacionRec"),
                        IdCreador = AsignaEntero("IdCreador"),
                        Asunto = AsignaCadena("Asunto"),
                        Mensaje = AsignaCadena("Mensaje"),
                        IdsRoles = AsignaCadena("IdsRoles"),
                        IdsDepartamentos = AsignaCadena("IdsDepartamentos"),
                        IdsEmpleados = AsignaCadena("IdsEmpleados"),
                        FechaInicio = AsignaFecha("FechaInicio"),
                        FechaFin = AsignaFechaNull("FechaFin"),
                        Meses = AsignaCadena("Meses"),
                        Dias = AsignaCadena("Dias"),
                        Activa = AsignaBool("Activa"),
                        Creacion = AsignaFecha("Creacion"),
                    };
                    notificaciones.Add(noti);
                }

                _reader.NextResult();
                if (_reader.Read())
                {
                    res.PaginasTotales = AsignaEntero("PaginasTotales");
                    res.Notificaciones = notificaciones;
                }

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Sends the whole notification as one XML parameter and maps back the row the procedure
        /// returns, including IDNotificacion. If no row comes back, the result keeps its default
        /// values.
        /// </summary>
        public Notificacion CrearNotificacion(Notificacion noti)
        {
            Notificacion res = new Notificacion();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("NotificacionXML", Ayudas.SerializarACadenaXML(noti));

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.CrearNotificacion", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                if (_reader.Read())
                {
                    res.IDNotificacion = AsignaEntero("IDNotificacion");
                    res.IdCreador = AsignaEntero("IdCreador");
                    res.Asunto = AsignaCadena("Asunto");
                    res.Mensaje = AsignaCadena("Mensaje");
                    res.IdsRoles = AsignaCadena("IdsRoles");
                    res.IdsDepartamentos = AsignaCadena("IdsDepartamentos");
                    res.IdsEmpleados = AsignaCadena("IdsEmpleados");
                    res.Creacion = AsignaFecha("Creacion");
                }


            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// The procedure returns the notification's hours first and the notification itself second.
        /// The hours are therefore buffered in a list until the header row is read.
        /// </summary>
        public NotificacionRec CrearNotificacionRec(NotificacionRec noti)
        {
            NotificacionRec res = new NotificacionRec();
            List<HoraNotiRec> horas = new List<HoraNotiRec>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("NotificacionXML", Ayudas.SerializarACadenaXML(noti));

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.CrearNotificacionRec", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Hora is read by ordinal rather than through a helper. A database null
                    // becomes an empty string, and any other value becomes its ToString text.
                    String horaStr = "";
                    int hora = _reader.GetOrdinal("Hora");
                    if (_reader.IsDBNull(hora))
                    {
                        horaStr = "";
                    }
                    else
                    {
                        horaStr = _reader.GetValue(hora).ToString();
                    }

                    HoraNotiRec horaNoti = new HoraNotiRec()
                    {
                        IDHoraNotiRec = AsignaEntero("IDHoraNotiRec"),
                        IdNotificacionRec = AsignaEntero("IdNotificacionRec"),
                        HoraStr = horaStr,
                        IdTipoHora = AsignaEnteroNull("IdTipoHora"),
                        Incremento = AsignaSmallint("Incremento"),
                    };
                    horas.Add(horaNoti);
                }

                // Moves to the second result set, which holds the single notification row. The
                // buffered hours are attached only if that row exists; otherwise they are
                // discarded.
                _reader.NextResult();
                if (_reader.Read())
                {
                    res.IDNotificacionRec = AsignaEntero("IDNotificacionRec");
                    res.IdCreador = AsignaEntero("IdCreador");
                    res.Asunto = AsignaCadena("Asunto");
                    res.Mensaje = AsignaCadena("Mensaje");
                    res.IdsRoles = AsignaCadena("IdsRoles");
                    res.IdsDepartamentos = AsignaCadena("IdsDepartamentos");
                    res.IdsEmpleados = AsignaCadena("IdsEmpleados");
                    res.FechaInicio = AsignaFecha("FechaInicio");
                    res.FechaFin = AsignaFechaNull("FechaFin");
                    res.Meses = AsignaCadena("Meses");
                    res.Dias = AsignaCadena("Dias");
                    res.Activa = AsignaBool("Activa");
                    res.Creacion = AsignaFecha("Creacion");
                    res.HorasNotiRec = horas;
                }

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Serializes one log entry to XML and maps back the single row returned. If no row comes
        /// back, every field of the result keeps its default.
        /// </summary>
        public LogNotificacion CrearLogNotificacion(LogNotificacion log)
        {
            LogNotificacion res = new LogNotificacion();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("LogNotificacionXML", Ayudas.SerializarACadenaXML(log));

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.CrearLogNotificacion", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                if (_reader.Read())
                {
                    res.IDLogNotificacion = AsignaEntero("IDLogNotificacion");
                    res.IdNotificacion = AsignaEntero("IdNotificacion");
                    res.IdMen = AsignaCadena("IdMen");
                    res.Fecha = AsignaFecha("Fecha");
                    res.FechaEnviar = AsignaFecha("FechaEnviar");
                }


            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Sends the entire list as one XML parameter, so the whole batch is handled in a single
        /// procedure call.
        /// </summary>
        public List<LogNotificacion> CrearLogsNotificacion(List<LogNotificacion> logs)
        {
            List<LogNotificacion> res = new List<LogNotificacion>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("LogsNotificacionXML", Ayudas.SerializarACadenaXML(logs));

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.CrearLogsNotificacion", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Only the IDNotificacion column of the returned row is mapped, and the other fields of
        /// the result stay at their defaults.
        /// </summary>
        public Notificacion BorrarNotificacion(int idNotificacion)
        {
            Notificacion res = new Notificacion();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("idNotificacion", idNotificacion);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.BorrarNotificacion", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                if (_reader.Read())
                {
                    res.IDNotificacion = AsignaEntero("IDNotificacion");
                }


            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Maps the same two result sets as CrearNotificacionRec, hours first and notification
        /// second, so both methods must change together if the procedure's output changes.
        /// </summary>
        public NotificacionRec DesactivarNotificacionRec(int idNoti)
        {
            NotificacionRec res = new NotificacionRec();
            List<HoraNotiRec> horas = new List<HoraNotiRec>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("idNoti", idNoti);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.DesactivarNotificacionRec", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Handles Hora the same way as CrearNotificacionRec: a null becomes an empty
                    // string, and any other value becomes its ToString text.
                    String horaStr = "";
                    int hora = _reader.GetOrdinal("Hora");
                    if (_reader.IsDBNull(hora))
                    {
                        horaStr = "";
                    }
                    else
                    {
                        horaStr = _reader.GetValue(hora).ToString();
                    }

                    HoraNotiRec horaNoti = new HoraNotiRec()
                    {
                        IDHoraNotiRec = AsignaEntero("IDHoraNotiRec"),
                        IdNotificacionRec = AsignaEntero("IdNotificacionRec"),
                        HoraStr = horaStr,
                        IdTipoHora = AsignaEnteroNull("IdTipoHora"),
                        Incremento = AsignaSmallint("Incremento"),
                    };
                    horas.Add(horaNoti);
                }

                _reader.NextResult();
                if (_reader.Read())
                {
                    res.IDNotificacionRec = AsignaEntero("IDNotificacionRec");
                    res.IdCreador = AsignaEntero("IdCreador");
                    res.Asunto = AsignaCadena("Asunto");
                    res.Mensaje = AsignaCadena("Mensaje");
                    res.IdsRoles = AsignaCadena("IdsRoles");
                    res.IdsDepartamentos = AsignaCadena("IdsDepartamentos");
                    res.IdsEmpleados = AsignaCadena("IdsEmpleados");
                    res.FechaInicio = AsignaFecha("FechaInicio");
                    res.FechaFin = AsignaFechaNull("FechaFin");
                    res.Meses = AsignaCadena("Meses");
                    res.Dias = AsignaCadena("Dias");
                    res.Activa = AsignaBool("Activa");
                    res.Creacion = AsignaFecha("Creacion");
                    res.HorasNotiRec = horas;
                }

            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Devuelve la lista de jornadas para los empleados dados
        /// </summary>
        public List<Jornada> LeerJornadasXCadenaEmpleadoFecha(String emples)
        {
            List<Jornada> res = new List<Jornada>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                // The employee ids are passed unchanged as one string, and nothing here splits or
                // checks them.
                parameters[0] = new SqlParameter("@idsEmpleados", emples);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerJornadasXCadenaEmpleadoFecha", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Builds one Jornada per row. IdT1 to IdT3 use the nullable helper, so any of
                    // them may come back empty.
                    Jornada j = new Jornada()
                    {
                        IDJornada = AsignaEntero("IDJornada"),
                        Descripcion = AsignaCadena("Descripcion"),
                        IdT1 = AsignaEnteroNull("IdT1"),
                        IdT2 = AsignaEnteroNull("IdT2"),
                        IdT3 = AsignaEnteroNull("IdT3"),
                    };
                    res.Add(j);
                }              
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Devuelve la lista de jornadas para los empleados dados y la fecha dada
        /// </summary>
        public List<JornadaConEmpleado> LeerJornadasConEmpleado(String emples, DateTime fecha)
        {
            List<JornadaConEmpleado> res = new List<JornadaConEmpleado>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = new SqlParameter("@idsEmpleados", emples);
                // Unlike the paginated reads, the date is a typed DateTime parameter, so no text
                // format is involved.
                parameters[1] = new SqlParameter("@fecha", fecha);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerJornadasConEmpleado", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    // Each row pairs one workday id with one employee id. An employee id can
                    // appear as many times as the procedure returns it.
                    JornadaConEmpleado j = new JornadaConEmpleado()
                    {
                        IDJornada = AsignaEntero("IDJornada"),
                        IDEmpleado = AsignaEntero("IDEmpleado"),
                    };
                    res.Add(j);
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        public List<TipoHoraPre> LeerTiposHoraPre()
        {
            List<TipoHoraPre> res = new List<TipoHoraPre>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[0];

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerTiposHoraPre", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Every row becomes a TipoHoraPre. An empty result yields an empty list, never
                // null.
                while (_reader.Read())
                {
                    TipoHoraPre t = new TipoHoraPre()
                    {
                        IDTipoHoraPre = AsignaEntero("IDTipoHoraPre"),
                        Nombre = AsignaCadena("Nombre"),
                        Tipo = AsignaCadena("Tipo"),
                    };
                    res.Add(t);
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }

        /// <summary>
        /// Reads the hours of one recurring notification using the same mapping as
        /// CrearNotificacionRec and DesactivarNotificacionRec, including the null-to-empty handling
        /// of Hora.
        /// </summary>
        public List<HoraNotiRec> LeerHorasNotiXIdNoti(int id)
        {
            List<HoraNotiRec> res = new List<HoraNotiRec>();

            try
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = new SqlParameter("@id", id);

                _cmd = SQLHelper.PrepareCommand(_conexion, null,
                    CommandType.StoredProcedure, "RRHH.LeerHorasNotiXIdNoti", parameters);
                _reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (_reader.Read())
                {
                    String horaStr = "";
                    int hora = _reader.GetOrdinal("Hora");
                    if (_reader.IsDBNull(hora))
                    {
                        horaStr = "";
                    }
                    else
                    {
                        horaStr = _reader.GetValue(hora).ToString();
                    }

                    HoraNotiRec t = new HoraNotiRec()
                    {
                        IDHoraNotiRec = AsignaEntero("IDHoraNotiRec"),
                        IdNotificacionRec = AsignaEntero("IdNotificacionRec"),
                        HoraStr = horaStr,
                        IdTipoHora = AsignaEnteroNull("IdTipoHora"),
                        Incremento = AsignaSmallint("Incremento"),
                    };
                    res.Add(t);
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return res;
        }
    }
}
