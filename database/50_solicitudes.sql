-- Request readers (SolicitudDA): each fills tmpSolIds with the ids it returns, then
-- RRHH.Solicitud_Sets returns requests (newest first), documents, images, logs for those ids.
DELIMITER //
CREATE OR REPLACE PROCEDURE RRHH.Solicitud_Sets()
BEGIN
  SELECT s.* FROM RRHH.Solicitud s JOIN tmpSolIds ON s.IDSolicitud = Id ORDER BY s.FechaCreacion DESC, Id DESC;
  SELECT d.* FROM RRHH.DocuSoli d JOIN tmpSolIds ON d.IdSolicitud = Id;
  SELECT i.* FROM RRHH.ImagenSoli i JOIN tmpSolIds ON i.IdSolicitud = Id;
  SELECT l.* FROM RRHH.LogSolicitud l JOIN tmpSolIds ON l.IdSolicitud = Id ORDER BY l.FechaCreacion, l.IDLog;
END//
-- Inbox of an approver: requests of his role (Empleado.Roles) or where he is the supervisor.
CREATE OR REPLACE PROCEDURE RRHH.Solicitud_Bandeja(p_idEmpleado INT)
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds (PRIMARY KEY (Id)) AS SELECT s.IDSolicitud Id
  FROM RRHH.Solicitud s JOIN RRHH.Empleado e ON e.IDEmpleado = p_idEmpleado
  WHERE s.IdSupervisor = e.IDEmpleado OR FIND_IN_SET(s.IdRol, e.Roles)//
-- Filters tmpSolIds (NULL or '' = no filter; dates as Aplicacion.FechaTexto reads them, overlap), keeps
-- page p_pagina (from 1), returns the four sets and PaginasTotales.
CREATE OR REPLACE PROCEDURE RRHH.Solicitud_Pagina(p_fechaInicio VARCHAR(40), p_fechaFin VARCHAR(40), p_pagina INT,
  p_tampag INT, p_tipos TEXT, p_departamentos TEXT, p_estados TEXT, p_empleados TEXT)
BEGIN
  DECLARE o INT DEFAULT (p_pagina - 1) * p_tampag;
  DECLARE t INT;
  SET p_fechaInicio = Aplicacion.FechaTexto(p_fechaInicio), p_fechaFin = Aplicacion.FechaTexto(p_fechaFin);
  CREATE OR REPLACE TEMPORARY TABLE tmpSolPag AS
    SELECT Id, ROW_NUMBER() OVER (ORDER BY s.FechaCreacion DESC, Id DESC) n
    FROM tmpSolIds JOIN RRHH.Solicitud s ON s.IDSolicitud = Id
    WHERE (NULLIF(p_fechaInicio, '') IS NULL OR s.FechaFin >= p_fechaInicio)
      AND (NULLIF(p_fechaFin, '') IS NULL OR s.FechaInicio < p_fechaFin + INTERVAL 1 DAY)
      AND IFNULL(FIND_IN_SET(s.IdTipoSolicitud, NULLIF(p_tipos, '')), 1)
      AND IFNULL(FIND_IN_SET(s.IdDepartamento, NULLIF(p_departamentos, '')), 1)
      AND IFNULL(FIND_IN_SET(s.Estado, NULLIF(p_estados, '')), 1)
      AND IFNULL(FIND_IN_SET(s.IdEmpleado, NULLIF(p_empleados, '')), 1);
  SELECT COUNT(*) INTO t FROM tmpSolPag;
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT Id FROM tmpSolPag WHERE n > o AND n <= o + p_tampag;
  CALL RRHH.Solicitud_Sets();
  SELECT CEIL(t / p_tampag) PaginasTotales;
END//

-- One request (the first one that matches).
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudXId(p_idSolicitud INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT p_idSolicitud Id;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudXIdAusencia(p_idAusencia INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT MIN(IDSolicitud) Id FROM RRHH.Solicitud WHERE IdAusencia = p_idAusencia;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudXIdDepartamento(p_idDepartamento INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT MIN(IDSolicitud) Id FROM RRHH.Solicitud WHERE IdDepartamento = p_idDepartamento;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudXIdRol(p_idRol INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT MIN(IDSolicitud) Id FROM RRHH.Solicitud WHERE IdRol = p_idRol;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudXIdTipoSolicitud(p_idTipo INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT MIN(IDSolicitud) Id FROM RRHH.Solicitud WHERE IdTipoSolicitud = p_idTipo;
  CALL RRHH.Solicitud_Sets();
END//

-- The employee's own requests.
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudesEmpleado(p_idEmpleado INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT IDSolicitud Id FROM RRHH.Solicitud WHERE IdEmpleado = p_idEmpleado;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudesEmpleadoUltimosPendientes(p_idEmpleado INT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT IDSolicitud Id FROM RRHH.Solicitud
    WHERE IdEmpleado = p_idEmpleado AND Estado = 'P' ORDER BY FechaCreacion DESC, IDSolicitud DESC LIMIT 5;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudesEmpleadoEntreFechas(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT IDSolicitud Id FROM RRHH.Solicitud
    WHERE IdEmpleado = p_idEmpleado AND FechaFin >= p_fechaInicio AND FechaInicio <= p_fechaFin;
  CALL RRHH.Solicitud_Sets();
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudesCalendario(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
  CALL RRHH.LeerSolicitudesEmpleadoEntreFechas(p_idEmpleado, p_fechaInicio, p_fechaFin)//
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudesEmpleadoPaginado(p_idEmpleado INT, p_fechaInicio VARCHAR(40),
  p_fechaFin VARCHAR(40), p_pagina INT, p_tampag INT, p_tipos TEXT, p_departamentos TEXT, p_estados TEXT)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE tmpSolIds AS SELECT IDSolicitud Id FROM RRHH.Solicitud WHERE IdEmpleado = p_idEmpleado;
  CALL RRHH.Solicitud_Pagina(p_fechaInicio, p_fechaFin, p_pagina, p_tampag, p_tipos, p_departamentos, p_estados, NULL);
END//
-- His own requests and his inbox.
CREATE OR REPLACE PROCEDURE RRHH.LeerSolicitudesVisiblesEmpleado(p_idEmpleado INT)
BEGIN
  CALL RRHH.Solicitud_Bandeja(p_idEmpleado);
  INSERT IGNORE INTO tmpSolIds SELECT IDSolicitud FROM RRHH.Solicitud WHERE IdEmpleado = p_idEmpleado;
  CALL RRHH.Solicitud_Sets();
END//

-- Approver inbox: all of it paged, or the pending ones he has not verified yet.
CREATE OR REPLACE PROCEDURE RRHH.LeerBandejaEntradaPaginada(p_idEmpleado INT, p_fechaInicio VARCHAR(40),
  p_fechaFin VARCHAR(40), p_pagina INT, p_tampag INT, p_tipos TEXT, p_estados TEXT, p_empleados TEXT)
BEGIN
  CALL RRHH.Solicitud_Bandeja(p_idEmpleado);
  CALL RRHH.Solicitud_Pagina(p_fechaInicio, p_fechaFin, p_pagina, p_tampag, p_tipos, NULL, p_estados, p_empleados);
END//
CREATE OR REPLACE PROCEDURE RRHH.LeerBandejaEntradaSinVer(p_idEmpleado INT)
BEGIN
  CALL RRHH.Solicitud_Bandeja(p_idEmpleado);
  DELETE t FROM tmpSolIds t JOIN RRHH.Solicitud s ON s.IDSolicitud = t.Id
    WHERE s.Estado <> 'P' OR FIND_IN_SET(p_idEmpleado, s.IdVerificados);
  CALL RRHH.Solicitud_Sets();
END//
DELIMITER ;
