-- Tables shared by the procedures (20_*.sql .. 80_*.sql). Table = C# entity name, column = the name the
-- C# reads. No foreign keys: an id the C# sends as 0 means "none". BOOL = TINYINT(1) = bit.
SET NAMES utf8mb4;

CREATE TABLE RRHH.Empleado (
  IDEmpleado INT AUTO_INCREMENT PRIMARY KEY, IdUsuario CHAR(36),
  IdDepartamento INT NOT NULL DEFAULT 0, IdCentro INT NOT NULL DEFAULT 0, IdEquipo INT NOT NULL DEFAULT 0,
  Nombre VARCHAR(200), Apellido1 VARCHAR(200), Apellido2 VARCHAR(200), Email VARCHAR(200), Telefono VARCHAR(50),
  Roles VARCHAR(500) NOT NULL DEFAULT '', Imagen LONGBLOB, Puesto VARCHAR(200), Estado VARCHAR(50),
  TipoEmpleo VARCHAR(200), FechaContratacion DATETIME, FechaFinalizacion DATETIME, Supervisor INT NOT NULL DEFAULT 0,
  DireccionPostal VARCHAR(200), CodigoPostal VARCHAR(20), Ciudad VARCHAR(200), EmailPersonal VARCHAR(200),
  MovilPersonal VARCHAR(50), NIF VARCHAR(20), NSeguridadSocial VARCHAR(50), SituacionIRPF VARCHAR(200),
  EstadoCivil VARCHAR(50), TipoSeleccion VARCHAR(200), ConvenioColectivo VARCHAR(200), IRPF INT NOT NULL DEFAULT 0,
  TitularCuenta VARCHAR(200), IBAN VARCHAR(50), BIC VARCHAR(20), NombreBanco VARCHAR(200),
  Localizar BOOL NOT NULL DEFAULT 0, VerRemitente BOOL NOT NULL DEFAULT 0, LoginGlobal BOOL NOT NULL DEFAULT 0);

CREATE TABLE RRHH.Departamento (
  IDDepartamento INT AUTO_INCREMENT PRIMARY KEY, Descripcion VARCHAR(200), IdResponsable INT NOT NULL DEFAULT 0,
  Roles VARCHAR(500) NOT NULL DEFAULT '', RecibeNotificacion BOOL NOT NULL DEFAULT 0, Activo BOOL NOT NULL DEFAULT 1);

CREATE TABLE RRHH.DepartamentoExterno (
  IDDepartamentoExterno INT AUTO_INCREMENT PRIMARY KEY, IdDepartamento INT NOT NULL, IdEmpleado INT NOT NULL,
  Notificacion BOOL NOT NULL DEFAULT 0, Verificacion BOOL NOT NULL DEFAULT 0);

CREATE TABLE RRHH.Rol (
  IDRol INT AUTO_INCREMENT PRIMARY KEY, Descripcion VARCHAR(200), Activo BOOL NOT NULL DEFAULT 1,
  RecibeNotificacion BOOL NOT NULL DEFAULT 0,
  PerfilPublicoVerSub BOOL NOT NULL DEFAULT 0, PerfilPublicoEditSub BOOL NOT NULL DEFAULT 0,
  PerfilPublicoEditIndividual BOOL NOT NULL DEFAULT 0, PerfilPublicoVerTodos BOOL NOT NULL DEFAULT 0,
  PerfilPublicoEditTodos BOOL NOT NULL DEFAULT 0,
  InfoRRHHVerSub BOOL NOT NULL DEFAULT 0, InfoRRHHEditSub BOOL NOT NULL DEFAULT 0,
  InfoRRHHEditIndividual BOOL NOT NULL DEFAULT 0, InfoRRHHVerTodos BOOL NOT NULL DEFAULT 0,
  InfoRRHHEditTodos BOOL NOT NULL DEFAULT 0,
  DatosPersoVerSub BOOL NOT NULL DEFAULT 0, DatosPersoEditSub BOOL NOT NULL DEFAULT 0,
  DatosPersoEditIndividual BOOL NOT NULL DEFAULT 0, DatosPersoVerTodos BOOL NOT NULL DEFAULT 0,
  DatosPesoEditTodos BOOL NOT NULL DEFAULT 0, -- sic: the name every reached reader uses
  NominaVerSub BOOL NOT NULL DEFAULT 0, NominaEditSub BOOL NOT NULL DEFAULT 0,
  NominaEditIndividual BOOL NOT NULL DEFAULT 0, NominaVerTodos BOOL NOT NULL DEFAULT 0,
  NominaEditTodos BOOL NOT NULL DEFAULT 0,
  DatosBancaVerSub BOOL NOT NULL DEFAULT 0, DatosBancaEditSub BOOL NOT NULL DEFAULT 0,
  DatosBancaEditIndividual BOOL NOT NULL DEFAULT 0, DatosBancaVerTodos BOOL NOT NULL DEFAULT 0,
  DatosBancaEditTodos BOOL NOT NULL DEFAULT 0,
  EditRoles BOOL NOT NULL DEFAULT 0, EditDepartamentos BOOL NOT NULL DEFAULT 0, EditCentros BOOL NOT NULL DEFAULT 0,
  EditTipoSolicitud BOOL NOT NULL DEFAULT 0, EditEquipos BOOL NOT NULL DEFAULT 0, CrearEmpleado BOOL NOT NULL DEFAULT 0,
  EditPeriodos BOOL NOT NULL DEFAULT 0, EditTiempos BOOL NOT NULL DEFAULT 0, EditTurnos BOOL NOT NULL DEFAULT 0,
  EditTerminales BOOL NOT NULL DEFAULT 0);

CREATE TABLE RRHH.Equipo (IDEquipo INT AUTO_INCREMENT PRIMARY KEY, Nombre VARCHAR(200));

CREATE TABLE RRHH.TipoAusencia (
  IDTipoAusencia INT AUTO_INCREMENT PRIMARY KEY, Descripcion VARCHAR(200), Activo BOOL NOT NULL DEFAULT 1,
  Solicitable BOOL NOT NULL DEFAULT 0, PorHoras BOOL NOT NULL DEFAULT 0, Comunicable BOOL NOT NULL DEFAULT 0,
  Whatsapp BOOL NOT NULL DEFAULT 0, Color VARCHAR(20), DiasMin INT NOT NULL DEFAULT 0, DiasMax INT NOT NULL DEFAULT 0,
  SinMax BOOL NOT NULL DEFAULT 0, VerEnGreetings BOOL NOT NULL DEFAULT 0);

CREATE TABLE RRHH.BloqueAusencia (
  IDBloque INT AUTO_INCREMENT PRIMARY KEY, IdTipoAusencia INT NOT NULL DEFAULT 0, Nombre VARCHAR(200),
  FechaIni DATETIME, FechaFin DATETIME, FechaCreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE RRHH.Ausencia (
  IDAusencia INT AUTO_INCREMENT PRIMARY KEY, IdTipoAusencia INT NOT NULL DEFAULT 0, IdEmpleado INT NOT NULL DEFAULT 0,
  IdBloque INT NOT NULL DEFAULT 0, Estado VARCHAR(50), RazonDenegado TEXT, FechaIni DATETIME, FechaFin DATETIME,
  FechaCreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);

-- Day allowance of an employee for one absence type (IdTipo = IDTipoAusencia) and period.
CREATE TABLE RRHH.DiaEmpleado (
  IDDiaEmpleado INT AUTO_INCREMENT PRIMARY KEY, IdTipo INT NOT NULL DEFAULT 0, IdPeriodo INT NOT NULL DEFAULT 0,
  IdEmpleado INT NOT NULL DEFAULT 0, DiasMin INT NOT NULL DEFAULT 0, DiasMax INT NOT NULL DEFAULT 0,
  DiasPend INT NOT NULL DEFAULT 0, DiasUsados INT NOT NULL DEFAULT 0, Informativa BOOL NOT NULL DEFAULT 0);

CREATE TABLE RRHH.TipoSolicitud (
  IDTipoSolicitud INT AUTO_INCREMENT PRIMARY KEY, IdTipoAusencia INT, Descripcion VARCHAR(200),
  DiasMinimos INT NOT NULL DEFAULT 0, DiasMaximos INT NOT NULL DEFAULT 0, ColorSoli VARCHAR(20), Pre BOOL NOT NULL DEFAULT 0,
  IdDepartamento INT NOT NULL DEFAULT 0, IdRol INT NOT NULL DEFAULT 0, NVerificaciones INT NOT NULL DEFAULT 0,
  Supervisor BOOL NOT NULL DEFAULT 0, ReqAprobacionSupervisor BOOL NOT NULL DEFAULT 0, ReqAprobacion BOOL NOT NULL DEFAULT 0,
  EmailInformativo BOOL NOT NULL DEFAULT 0, DocumentoAdjunto BOOL NOT NULL DEFAULT 0, Activo BOOL NOT NULL DEFAULT 1,
  Libre BOOL NOT NULL DEFAULT 0, DiasEmple BOOL NOT NULL DEFAULT 0);

-- Estado: P pending, F accepted, R rejected, I informative. IdVerificados, IdsDocumentoVisto: CSV of IDEmpleado.
CREATE TABLE RRHH.Solicitud (
  IDSolicitud INT AUTO_INCREMENT PRIMARY KEY, IdTipoSolicitud INT NOT NULL DEFAULT 0, IdEmpleado INT NOT NULL DEFAULT 0,
  IdDepartamento INT NOT NULL DEFAULT 0, IdRol INT NOT NULL DEFAULT 0, IdSupervisor INT NOT NULL DEFAULT 0,
  IdAusencia INT NOT NULL DEFAULT 0, Descripcion TEXT, FechaCreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  FechaInicio DATETIME, FechaFin DATETIME, Dias INT NOT NULL DEFAULT 0, ReqAprobacion BOOL NOT NULL DEFAULT 0,
  ReqAprobacionSupervisor BOOL NOT NULL DEFAULT 0, EmailInformativo BOOL NOT NULL DEFAULT 0,
  AprobacionSupervisor BOOL NOT NULL DEFAULT 0, NVerificaciones INT NOT NULL DEFAULT 0, Verificaciones INT NOT NULL DEFAULT 0,
  IdVerificados VARCHAR(500) NOT NULL DEFAULT '', IdDenegado INT NOT NULL DEFAULT 0, RazonDenegado TEXT,
  Estado VARCHAR(1) NOT NULL DEFAULT 'P', Libre BOOL NOT NULL DEFAULT 0, DocumentoAdjunto BOOL NOT NULL DEFAULT 0,
  IdsDocumentoVisto VARCHAR(500) NOT NULL DEFAULT '', NuevoDoc BOOL NOT NULL DEFAULT 0, IdWhatsapp VARCHAR(200));

CREATE TABLE RRHH.DocuSoli (
  IDDocuSolicitud INT AUTO_INCREMENT PRIMARY KEY, IdSolicitud INT NOT NULL, DocSave VARCHAR(200),
  OriginalFN VARCHAR(300), Descripcion VARCHAR(300), FullPath VARCHAR(500));

CREATE TABLE RRHH.ImagenSoli (
  IDImagenSolicitud INT AUTO_INCREMENT PRIMARY KEY, IdSolicitud INT NOT NULL, Titulo VARCHAR(300), Url VARCHAR(500),
  FullPath VARCHAR(500));

CREATE TABLE RRHH.LogSolicitud (
  IDLog INT AUTO_INCREMENT PRIMARY KEY, IdSolicitud INT NOT NULL, Texto TEXT,
  FechaCreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);

-- Internal HR messages. IdEmpleado = sender; IdsEmpleadosDestino, IdsVerificados: CSV of IDEmpleado.
CREATE TABLE RRHH.EmailRRHH (
  IDEmail INT AUTO_INCREMENT PRIMARY KEY, IdEmpleado INT NOT NULL DEFAULT 0, IdsEmpleadosDestino TEXT,
  IdsVerificados TEXT, EmailsDestino TEXT, Asunto VARCHAR(500), Mensaje TEXT,
  FechaCreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);

CREATE TABLE RRHH.Turno (
  IDTurno INT AUTO_INCREMENT PRIMARY KEY, Descripcion VARCHAR(200), HI TIME NOT NULL, HF TIME NOT NULL,
  HorarioFlexible BOOL NOT NULL DEFAULT 0, PermitoHoras VARCHAR(50), CantidadHoras DECIMAL(10,2));

CREATE TABLE RRHH.Jornada (IDJornada INT AUTO_INCREMENT PRIMARY KEY, Descripcion VARCHAR(200), IdT1 INT, IdT2 INT, IdT3 INT);

-- Clock records.
CREATE TABLE RRHH.TiempoJor (
  IDTiempo INT AUTO_INCREMENT PRIMARY KEY, IdEmpleado INT NOT NULL, Hora DATETIME NOT NULL, Accion VARCHAR(20),
  Latitud DECIMAL(10,6) NOT NULL DEFAULT 0, Longitud DECIMAL(10,6) NOT NULL DEFAULT 0, Localizacion VARCHAR(500),
  IdTipoAusencia INT NOT NULL DEFAULT 0, Dispositivo VARCHAR(200), Creacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);

-- Rotating roster: one row per (IdEmpleado, Periodo, NumeroPeriodo, Año).
CREATE TABLE RRHH.TurnoRotativo (
  IDTurnoRotativo INT AUTO_INCREMENT PRIMARY KEY, IdEmpleado INT NOT NULL, Periodo VARCHAR(10), NumeroPeriodo INT,
  `Año` INT NOT NULL DEFAULT 0, IdJornadaLunes INT, IdJornadaMartes INT, IdJornadaMiercoles INT, IdJornadaJueves INT,
  IdJornadaViernes INT, IdJornadaSabado INT, IdJornadaDomingo INT);

-- Work centres and the holidays of each holiday calendar, filled by an administrator; the work calendars show
-- the holiday of the employee's centre that covers the day.
CREATE TABLE RRHH.Centro (IDCentro INT AUTO_INCREMENT PRIMARY KEY, IdCalendarioFestivo INT);
CREATE TABLE RRHH.DiaFestivo (
  IDDiaFestivo INT AUTO_INCREMENT PRIMARY KEY, IdCalendarioFestivo INT NOT NULL, Descripcion VARCHAR(200),
  FechaInicio DATETIME NOT NULL, FechaFin DATETIME NOT NULL);

-- Period closings; FechaFin NULL = the open one.
CREATE TABLE RRHH.CierreTurno (
  IDCierreTurno INT AUTO_INCREMENT PRIMARY KEY, Descripcion VARCHAR(200), FechaInicio DATETIME NOT NULL, FechaFin DATETIME);

-- One row (IDConfiguracion = 1): flags, WhatsApp settings, home page Html and the mail templates.
CREATE TABLE RRHH.Configuracion (
  IDConfiguracion INT PRIMARY KEY, Ausencias BOOL NOT NULL DEFAULT 0, Registro BOOL NOT NULL DEFAULT 0,
  Mensajeria BOOL NOT NULL DEFAULT 0, Geolocalizacion BOOL NOT NULL DEFAULT 0, MapsKey VARCHAR(200) NOT NULL DEFAULT '',
  MinHorasExtra INT NOT NULL DEFAULT 0, MinMarjenJornada INT NOT NULL DEFAULT 0, LongitudPIN INT NOT NULL DEFAULT 0,
  EnviarWhatsapp BOOL NOT NULL DEFAULT 0, TokenWhatsapp VARCHAR(500) NOT NULL DEFAULT '',
  IdTelWhatsapp VARCHAR(50) NOT NULL DEFAULT '', Html TEXT, EmailNAusencia TEXT, EmailNSolicitud TEXT,
  EmailSolicitud TEXT, EmailBorrado TEXT, EmailCredencial TEXT, EmailGenerico TEXT);

-- SMTP accounts; the one with Defecto = 1 is used.
CREATE TABLE RRHH.Cuenta (
  IDCuenta INT AUTO_INCREMENT PRIMARY KEY, NombreCuenta VARCHAR(200), Usuario VARCHAR(200), Clave VARCHAR(200),
  Tipo VARCHAR(20), ServCorreoEnt VARCHAR(200), PuertoCorreoEnt INT, ServCorreoSal VARCHAR(200), PuertoCorreoSal INT,
  TipoSegE VARCHAR(20), TipoSegS VARCHAR(20), Defecto BOOL NOT NULL DEFAULT 0);

-- Login accounts (Guid ids, as Empleado.IdUsuario). Password is kept readable: it is mailed.
CREATE TABLE Aplicacion.Usuario (
  IdUsuario CHAR(36) PRIMARY KEY, NombreUsuario VARCHAR(200) NOT NULL UNIQUE, Password VARCHAR(200), PIN VARCHAR(20),
  EstaActivo BOOL NOT NULL DEFAULT 1);

-- A user's receivers per department (IdsReceptores: CSV).
CREATE TABLE Aplicacion.CanalDepar (
  IDCanalDepar INT AUTO_INCREMENT PRIMARY KEY, IdUsuario CHAR(36) NOT NULL, IdDepartamento INT NOT NULL, IdsReceptores TEXT);

-- Documents attached to any entity (Origen = kind, IdOrigen = its id); the file is DocSave under the root.
CREATE TABLE Aplicacion.DocumentoExt (
  IDDocumentoExt INT AUTO_INCREMENT PRIMARY KEY, IdTipoDocumento INT NOT NULL DEFAULT 0, Descripcion VARCHAR(300),
  Documento VARCHAR(300), DocSave VARCHAR(300), Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Origen VARCHAR(100), IdOrigen INT NOT NULL DEFAULT 0);

-- Start-up look: one row per [EstiloCss] property name (BtnBackground, FondoInicio, ...).
CREATE TABLE WebB.ValoresInicio (Nombre VARCHAR(100) PRIMARY KEY, Valor TEXT);

-- Notifications of a process, and who receives each one for a user and department.
CREATE TABLE WebB.NotiRecProc (IdReceProc INT AUTO_INCREMENT PRIMARY KEY, Proceso VARCHAR(100), Notificacion VARCHAR(200));
CREATE TABLE WebB.ReceptorProc (
  IdReceProc INT NOT NULL, IdUsuario CHAR(36) NOT NULL, IdDepartamento INT NOT NULL DEFAULT 0, IdReceptor CHAR(36) NOT NULL);

-- Companies and operations of the start-up values, filled by an administrator.
CREATE TABLE WebB.Empresa (
  IDEmpresa INT AUTO_INCREMENT PRIMARY KEY, RazonSocial VARCHAR(200), CIF VARCHAR(20), IdEmpresaArticulos INT NOT NULL DEFAULT 0);
CREATE TABLE WebB.Operacion (
  IdOperacion INT AUTO_INCREMENT PRIMARY KEY, CV VARCHAR(50), Descripcion VARCHAR(200), Visible VARCHAR(50), Contrato VARCHAR(50),
  SirveProv BOOL NOT NULL DEFAULT 0);

CREATE TABLE WebC.UsuarioWeb (
  IdUsuarioWeb INT AUTO_INCREMENT PRIMARY KEY, Usuario VARCHAR(200), Identi CHAR(36) NOT NULL, IdEmpleado INT NOT NULL);

-- One row: the folder of the external documents.
CREATE TABLE Expedientes.Configuracion (PathDocuExpeGen VARCHAR(400) NOT NULL);
