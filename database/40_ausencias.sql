-- Absences: lists, pages, today, calendars, blocks, plain saves. Pages are 1-based;
-- PaginasTotales = pages, not rows. Ranges overlap by day, both ends inclusive; NULL/'' = open end.
SET NAMES utf8mb4;
DELIMITER //
CREATE OR REPLACE FUNCTION RRHH.AusSolapa(i DATETIME, f DATETIME, d1 DATETIME, d2 DATETIME) RETURNS BOOL DETERMINISTIC
  RETURN (d1 IS NULL OR f >= DATE(d1)) AND (d2 IS NULL OR DATE(i) <= d2) //

-- Saves the n-th <Ausencia> of x (TipoTrans Borrado deletes; IDAusencia 0 inserts, else updates);
-- b, when not NULL, is the block it belongs to. r = its id, 0 when deleted.
CREATE OR REPLACE PROCEDURE RRHH.AusGuardar(x LONGTEXT, n INT, b INT, OUT r INT)
BEGIN
  DECLARE fc DATETIME;
  SET r = Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/IDAusencia'));
  IF Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/TipoTrans')) = 'Borrado' THEN
    DELETE FROM RRHH.Ausencia WHERE IDAusencia = r;
    SET r = 0;
  ELSE
    SELECT FechaCreacion INTO fc FROM RRHH.Ausencia WHERE IDAusencia = r;
    REPLACE INTO RRHH.Ausencia SET IDAusencia = NULLIF(r, 0), IdTipoAusencia = Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/IdTipoAusencia')),
      IdEmpleado = Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/IdEmpleado')), IdBloque = IFNULL(b, Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/IdBloque'))),
      Estado = Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/Estado')), RazonDenegado = Aplicacion.ValorXml(x, CONCAT('//Ausencia[', n, ']/RazonDenegado')),
      FechaIni = Aplicacion.FechaXml(x, CONCAT('//Ausencia[', n, ']/FechaIni')), FechaFin = Aplicacion.FechaXml(x, CONCAT('//Ausencia[', n, ']/FechaFin')),
      FechaCreacion = IFNULL(fc, NOW());
    SET r = IF(r > 0, r, LAST_INSERT_ID());
  END IF;
END //

CREATE OR REPLACE PROCEDURE RRHH.Ausencia_Procesar(p_AusenciaXML LONGTEXT)
BEGIN
  DECLARE r INT;
  CALL RRHH.AusGuardar(p_AusenciaXML, 1, NULL, r);
  SELECT * FROM RRHH.Ausencia WHERE IDAusencia = r;
END //

CREATE OR REPLACE PROCEDURE RRHH.AusenciaList_Procesar(p_AusenciaListXML LONGTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE r INT;
  DECLARE ids TEXT DEFAULT '';
  WHILE i <= Aplicacion.ValorXml(p_AusenciaListXML, 'count(/ArrayOfAusencia/Ausencia)') DO
    CALL RRHH.AusGuardar(p_AusenciaListXML, i, NULL, r);
    SET ids = CONCAT(ids, ',', r), i = i + 1;
  END WHILE;
  SELECT * FROM RRHH.Ausencia WHERE FIND_IN_SET(IDAusencia, ids) AND IDAusencia > 0;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusencias(p_idEmpleado INT, p_fecha DATETIME, p_fecha2 DATETIME)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IdEmpleado = p_idEmpleado AND RRHH.AusSolapa(FechaIni, FechaFin, p_fecha, p_fecha2) ORDER BY FechaIni;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciasXIdEmpleadoFecha(p_idEmpleado INT, p_fecha DATETIME, p_fecha2 DATETIME)
BEGIN
  CALL RRHH.LeerAusencias(p_idEmpleado, p_fecha, p_fecha2);
END //

-- Calendar of one employee, or (todos) of the employee, the people they supervise and their department.
CREATE OR REPLACE PROCEDURE RRHH.AusCalendario(p_idEmpleado INT, p_fecha DATETIME, p_fecha2 DATETIME, todos BOOL)
BEGIN
  CREATE OR REPLACE TEMPORARY TABLE RRHH.AusCalEmp AS SELECT IDEmpleado FROM RRHH.Empleado WHERE IDEmpleado = p_idEmpleado
    OR todos AND (Supervisor = p_idEmpleado OR IdDepartamento > 0 AND IdDepartamento = (SELECT IdDepartamento FROM RRHH.Empleado WHERE IDEmpleado = p_idEmpleado));
  SELECT a.* FROM RRHH.Ausencia a JOIN RRHH.AusCalEmp USING (IDEmpleado) WHERE RRHH.AusSolapa(a.FechaIni, a.FechaFin, p_fecha, p_fecha2) ORDER BY a.FechaIni;
  SELECT s.*, s.Descripcion AS Descripicion FROM RRHH.Solicitud s JOIN RRHH.AusCalEmp c ON c.IDEmpleado = s.IdEmpleado
    WHERE RRHH.AusSolapa(s.FechaInicio, s.FechaFin, p_fecha, p_fecha2) ORDER BY s.FechaInicio;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerCalendarioAusencias(p_idEmpleado INT, p_fecha DATETIME, p_fecha2 DATETIME)
BEGIN
  CALL RRHH.AusCalendario(p_idEmpleado, p_fecha, p_fecha2, 1);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerCalendarioAusenciasUnEmpleado(p_idEmpleado INT, p_fecha DATETIME, p_fecha2 DATETIME)
BEGIN
  CALL RRHH.AusCalendario(p_idEmpleado, p_fecha, p_fecha2, 0);
END //

-- p_idEmpleado is the caller; the lists filter (empty = all).
CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciasPaginadas(p_idEmpleado INT, p_fecha VARCHAR(30), p_fecha2 VARCHAR(30), p_pagina INT,
  p_tampag INT, p_tipos TEXT, p_empleados TEXT)
BEGIN
  DECLARE o INT DEFAULT (p_pagina - 1) * p_tampag;
  SELECT SQL_CALC_FOUND_ROWS * FROM RRHH.Ausencia WHERE RRHH.AusSolapa(FechaIni, FechaFin, Aplicacion.FechaTexto(p_fecha), Aplicacion.FechaTexto(p_fecha2))
    AND (IFNULL(p_tipos, '') = '' OR FIND_IN_SET(IdTipoAusencia, p_tipos)) AND (IFNULL(p_empleados, '') = '' OR FIND_IN_SET(IdEmpleado, p_empleados))
    ORDER BY FechaIni DESC, IDAusencia DESC LIMIT o, p_tampag;
  SELECT CEIL(FOUND_ROWS() / p_tampag) AS PaginasTotales;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciasSinSolicitudXIdEmpleadoPaginadas(p_idEmpleado INT, p_fecha VARCHAR(30), p_fecha2 VARCHAR(30),
  p_pagina INT, p_tampag INT, p_tipos TEXT)
BEGIN
  DECLARE o INT DEFAULT (p_pagina - 1) * p_tampag;
  SELECT SQL_CALC_FOUND_ROWS * FROM RRHH.Ausencia a WHERE IdEmpleado = p_idEmpleado
    AND NOT EXISTS (SELECT 1 FROM RRHH.Solicitud s WHERE s.IdAusencia = a.IDAusencia)
    AND RRHH.AusSolapa(FechaIni, FechaFin, Aplicacion.FechaTexto(p_fecha), Aplicacion.FechaTexto(p_fecha2))
    AND (IFNULL(p_tipos, '') = '' OR FIND_IN_SET(IdTipoAusencia, p_tipos)) ORDER BY FechaIni DESC, IDAusencia DESC LIMIT o, p_tampag;
  SELECT CEIL(FOUND_ROWS() / p_tampag) AS PaginasTotales;
END //

-- verTodo: everyone; verSubs: also the people whose Supervisor is p_idEmpleado; else only p_idEmpleado.
CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciasXEmpleadoCalendario(p_idEmpleado INT, p_verTodo BOOL, p_verSubs BOOL, p_fecha DATETIME, p_fecha2 DATETIME)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE (p_verTodo OR IdEmpleado = p_idEmpleado
    OR p_verSubs AND IdEmpleado IN (SELECT IDEmpleado FROM RRHH.Empleado WHERE Supervisor = p_idEmpleado))
    AND RRHH.AusSolapa(FechaIni, FechaFin, p_fecha, p_fecha2) ORDER BY FechaIni;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciasHoyXEmpleado(p_idEmpleado INT, p_verTodo BOOL, p_verSubs BOOL)
BEGIN
  CALL RRHH.LeerAusenciasXEmpleadoCalendario(p_idEmpleado, p_verTodo, p_verSubs, CURDATE(), CURDATE());
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciasEmpleado(p_idEmpleado INT)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IdEmpleado = p_idEmpleado ORDER BY FechaIni;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciaXId(p_idAusencia INT)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IDAusencia = p_idAusencia;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciaXIdEmpleado(p_idEmpleado INT)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IdEmpleado = p_idEmpleado ORDER BY FechaIni DESC LIMIT 1;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerAusenciaXIdTipoAusencia(p_idTipo INT)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IdTipoAusencia = p_idTipo LIMIT 1;
END //

-- Blocks: absences first (IdBloque <> 0), then the blocks.
CREATE OR REPLACE PROCEDURE RRHH.LeerBloquesAusenciasFechas(p_fecha DATETIME, p_fecha2 DATETIME)
BEGIN
  SELECT a.* FROM RRHH.Ausencia a JOIN RRHH.BloqueAusencia b ON b.IDBloque = a.IdBloque
    WHERE RRHH.AusSolapa(b.FechaIni, b.FechaFin, p_fecha, p_fecha2) ORDER BY a.FechaIni;
  SELECT * FROM RRHH.BloqueAusencia WHERE RRHH.AusSolapa(FechaIni, FechaFin, p_fecha, p_fecha2) ORDER BY FechaIni;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerBloquesAusencias()
BEGIN
  CALL RRHH.LeerBloquesAusenciasFechas(NULL, NULL);
END //

-- p_idEmpleado is the caller; tipos filters the block's type, empleados the blocks holding absences of those people.
CREATE OR REPLACE PROCEDURE RRHH.LeerBloquesAusenciasPaginadas(p_idEmpleado INT, p_fecha VARCHAR(30), p_fecha2 VARCHAR(30), p_pagina INT,
  p_tampag INT, p_tipos TEXT, p_empleados TEXT)
BEGIN
  DECLARE o INT DEFAULT (p_pagina - 1) * p_tampag;
  SELECT SQL_CALC_FOUND_ROWS * FROM RRHH.BloqueAusencia b WHERE RRHH.AusSolapa(FechaIni, FechaFin, Aplicacion.FechaTexto(p_fecha), Aplicacion.FechaTexto(p_fecha2))
    AND (IFNULL(p_tipos, '') = '' OR FIND_IN_SET(IdTipoAusencia, p_tipos)) AND (IFNULL(p_empleados, '') = ''
      OR EXISTS (SELECT 1 FROM RRHH.Ausencia a WHERE a.IdBloque = b.IDBloque AND FIND_IN_SET(a.IdEmpleado, p_empleados)))
    ORDER BY FechaIni DESC, IDBloque DESC LIMIT o, p_tampag;
  SELECT CEIL(FOUND_ROWS() / p_tampag) AS PaginasTotales;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerBloqueAusenciaXId(p_idBloque INT)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IdBloque = p_idBloque ORDER BY FechaIni;
  SELECT * FROM RRHH.BloqueAusencia WHERE IDBloque = p_idBloque;
END //

-- Borrado deletes the block and its absences; else the block is saved and each of its <Ausencia> saved into it.
CREATE OR REPLACE PROCEDURE RRHH.BloqueAusencia_Procesar(p_BloqueAusenciaXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_BloqueAusenciaXML;
  DECLARE b INT DEFAULT Aplicacion.ValorXml(x, '/BloqueAusencia/IDBloque');
  DECLARE n INT DEFAULT 1;
  DECLARE r INT;
  DECLARE fc DATETIME;
  IF Aplicacion.ValorXml(x, '/BloqueAusencia/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.Ausencia WHERE IdBloque = b AND b > 0;
    DELETE FROM RRHH.BloqueAusencia WHERE IDBloque = b;
  ELSE
    SELECT FechaCreacion INTO fc FROM RRHH.BloqueAusencia WHERE IDBloque = b;
    REPLACE INTO RRHH.BloqueAusencia SET IDBloque = NULLIF(b, 0), IdTipoAusencia = Aplicacion.ValorXml(x, '/BloqueAusencia/IdTipoAusencia'),
      Nombre = Aplicacion.ValorXml(x, '/BloqueAusencia/Nombre'), FechaIni = Aplicacion.FechaXml(x, '/BloqueAusencia/FechaIni'),
      FechaFin = Aplicacion.FechaXml(x, '/BloqueAusencia/FechaFin'), FechaCreacion = IFNULL(fc, NOW());
    SET b = IF(b > 0, b, LAST_INSERT_ID());
    WHILE n <= Aplicacion.ValorXml(x, 'count(/BloqueAusencia/Ausencias/Ausencia)') DO
      CALL RRHH.AusGuardar(x, n, b, r);
      SET n = n + 1;
    END WHILE;
  END IF;
  CALL RRHH.LeerBloqueAusenciaXId(b);
END //
DELIMITER ;
