-- Record, correct and remove an absence, moving its days between the employee's balances (DiaEmpleado).
-- All three return the same 7 sets: the absence, roles, external departments, balances, employee, type,
-- and the default mail account with the EmailNAusencia template and the WhatsApp settings.
SET NAMES utf8mb4;
DELIMITER //

-- Books p_d days on balance p_id (a negative p_d gives them back); no row or NULL does nothing.
CREATE OR REPLACE PROCEDURE RRHH.AusenciaMoverDias(p_id INT, p_d INT)
BEGIN
  UPDATE RRHH.DiaEmpleado SET DiasUsados = DiasUsados + p_d, DiasPend = DiasPend - p_d
  WHERE IDDiaEmpleado = p_id AND p_d IS NOT NULL;
END //

CREATE OR REPLACE PROCEDURE RRHH.AusenciaAviso(p_id INT, p_emp INT, p_tipo INT)
BEGIN
  SELECT * FROM RRHH.Ausencia WHERE IDAusencia = p_id;
  SELECT r.* FROM RRHH.Rol r JOIN RRHH.Empleado e ON FIND_IN_SET(r.IDRol, REPLACE(e.Roles, ' ', ''))
  WHERE e.IDEmpleado = p_emp;
  SELECT * FROM RRHH.DepartamentoExterno WHERE IdEmpleado = p_emp;
  SELECT * FROM RRHH.DiaEmpleado WHERE IdEmpleado = p_emp;
  SELECT * FROM RRHH.Empleado WHERE IDEmpleado = p_emp;
  SELECT * FROM RRHH.TipoAusencia WHERE IDTipoAusencia = p_tipo;
  SELECT c.*, f.EmailNAusencia, f.EnviarWhatsapp, f.TokenWhatsapp, f.IdTelWhatsapp
  FROM RRHH.Cuenta c JOIN RRHH.Configuracion f WHERE c.Defecto = 1;
END //

-- TipoTrans Borrado deletes the absence IDAusencia and gives its days back (none when it was not there);
-- anything else inserts it.
CREATE OR REPLACE PROCEDURE RRHH.CrearAusencia2(p_AusenciaXML LONGTEXT, p_idDia INT, p_dia INT, p_idDia2 INT, p_dia2 INT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_AusenciaXML;
  DECLARE v_id INT DEFAULT NULLIF(Aplicacion.ValorXml(x, '/Ausencia/IDAusencia'), '');
  DECLARE v_emp INT DEFAULT NULLIF(Aplicacion.ValorXml(x, '/Ausencia/IdEmpleado'), '');
  DECLARE v_tipo INT DEFAULT NULLIF(Aplicacion.ValorXml(x, '/Ausencia/IdTipoAusencia'), '');
  DECLARE s INT DEFAULT 1;
  IF Aplicacion.ValorXml(x, '/Ausencia/TipoTrans') = 'Borrado' THEN
    SELECT IdEmpleado, IdTipoAusencia INTO v_emp, v_tipo FROM RRHH.Ausencia WHERE IDAusencia = v_id;
    DELETE FROM RRHH.Ausencia WHERE IDAusencia = v_id;
    SET s = IF(ROW_COUNT() > 0, -1, 0);
  ELSE
    INSERT INTO RRHH.Ausencia (IdTipoAusencia, IdEmpleado, IdBloque, Estado, RazonDenegado, FechaIni, FechaFin)
    VALUES (v_tipo, v_emp, IFNULL(NULLIF(Aplicacion.ValorXml(x, '/Ausencia/IdBloque'), ''), 0),
      NULLIF(Aplicacion.ValorXml(x, '/Ausencia/Estado'), ''), NULLIF(Aplicacion.ValorXml(x, '/Ausencia/RazonDenegado'), ''),
      Aplicacion.FechaXml(x, '/Ausencia/FechaIni'), Aplicacion.FechaXml(x, '/Ausencia/FechaFin'));
    SET v_id = LAST_INSERT_ID();
  END IF;
  CALL RRHH.AusenciaMoverDias(p_idDia, s * p_dia);
  CALL RRHH.AusenciaMoverDias(p_idDia2, s * p_dia2);
  CALL RRHH.AusenciaAviso(v_id, v_emp, v_tipo);
END //

CREATE OR REPLACE PROCEDURE RRHH.CrearAusencia(p_AusenciaXML LONGTEXT, p_idDia INT, p_dia INT)
BEGIN
  CALL RRHH.CrearAusencia2(p_AusenciaXML, p_idDia, p_dia, NULL, NULL);
END //

-- The ...Edit balances and days are the ones the absence holds now (given back); the others are booked
-- for its new type and dates; an absence that is not there moves none.
CREATE OR REPLACE PROCEDURE RRHH.CorregirDias(p_AusenciaXML LONGTEXT, p_idDia INT, p_dia INT, p_idDia2 INT,
  p_dia2 INT, p_idDiaEdit INT, p_diaEdit INT, p_idDia2Edit INT, p_dia2Edit INT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_AusenciaXML;
  DECLARE v_id INT DEFAULT NULLIF(Aplicacion.ValorXml(x, '/Ausencia/IDAusencia'), '');
  DECLARE v_emp INT;
  DECLARE v_tipo INT DEFAULT NULLIF(Aplicacion.ValorXml(x, '/Ausencia/IdTipoAusencia'), '');
  UPDATE RRHH.Ausencia SET IdTipoAusencia = v_tipo, FechaIni = Aplicacion.FechaXml(x, '/Ausencia/FechaIni'),
    FechaFin = Aplicacion.FechaXml(x, '/Ausencia/FechaFin') WHERE IDAusencia = v_id;
  SELECT IdEmpleado INTO v_emp FROM RRHH.Ausencia WHERE IDAusencia = v_id;
  IF v_emp IS NOT NULL THEN
    CALL RRHH.AusenciaMoverDias(p_idDiaEdit, -p_diaEdit);
    CALL RRHH.AusenciaMoverDias(p_idDia2Edit, -p_dia2Edit);
    CALL RRHH.AusenciaMoverDias(p_idDia, p_dia);
    CALL RRHH.AusenciaMoverDias(p_idDia2, p_dia2);
  END IF;
  CALL RRHH.AusenciaAviso(v_id, v_emp, v_tipo);
END //

DELIMITER ;
