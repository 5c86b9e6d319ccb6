-- Turnos, jornadas, fichajes, calendarios, turnos rotativos, cierres y VerificarHorario (TurnoDA).
-- Un turno rotativo se busca por la semana ISO (Año, NumeroPeriodo = semana); Periodo es solo una etiqueta.
-- Los fichajes del empleado se emparejan por orden de hora (1.º-2.º, 3.º-4.º, ...), también a través de la
-- medianoche; cada par cuenta en el día de su primer fichaje, el día en que empieza el turno.
SET NAMES utf8mb4;
DELIMITER //
-- Texto de un elemento del XML de XmlSerializer ('/raíz/p'); '' (vacío u omitido) es NULL. ExtractValue no deshace &amp; &lt; &gt;.
CREATE OR REPLACE FUNCTION RRHH.Xv(x LONGTEXT, p VARCHAR(100)) RETURNS TEXT DETERMINISTIC
  RETURN NULLIF(Aplicacion.ValorXml(x, CONCAT('/*/', p)), '') //
-- Fecha del XML; DateTime.MinValue es NULL.
CREATE OR REPLACE FUNCTION RRHH.Xf(x LONGTEXT, p VARCHAR(100)) RETURNS DATETIME DETERMINISTIC
  RETURN NULLIF(CAST(LEFT(RRHH.Xv(x, p), 19) AS DATETIME), '0001-01-01') //
CREATE OR REPLACE FUNCTION RRHH.HHMM(m INT) RETURNS VARCHAR(10) DETERMINISTIC
  RETURN CONCAT(LPAD(m DIV 60, 2, '0'), ':', LPAD(m MOD 60, 2, '0')) //
-- Jornada del empleado en el día d según su turno rotativo de esa semana.
CREATE OR REPLACE FUNCTION RRHH.JornadaDia(e INT, d DATE) RETURNS INT
  RETURN (SELECT ELT(WEEKDAY(d) + 1, IdJornadaLunes, IdJornadaMartes, IdJornadaMiercoles, IdJornadaJueves,
      IdJornadaViernes, IdJornadaSabado, IdJornadaDomingo) FROM RRHH.TurnoRotativo
    WHERE IdEmpleado = e AND `Año` = YEARWEEK(d, 3) DIV 100 AND NumeroPeriodo = WEEK(d, 3) LIMIT 1) //
DELIMITER ;

CREATE OR REPLACE VIEW RRHH.VTiempo AS SELECT t.*, TRIM(CONCAT_WS(' ', e.Nombre, e.Apellido1, e.Apellido2)) Empleado
  FROM RRHH.TiempoJor t LEFT JOIN RRHH.Empleado e ON e.IDEmpleado = t.IdEmpleado;
CREATE OR REPLACE VIEW RRHH.VTurnoRotativo AS SELECT r.*, TRIM(CONCAT_WS(' ', e.Nombre, e.Apellido1, e.Apellido2)) NombreCompleto
  FROM RRHH.TurnoRotativo r LEFT JOIN RRHH.Empleado e ON e.IDEmpleado = r.IdEmpleado;

DELIMITER //
CREATE OR REPLACE PROCEDURE RRHH.LeerTurnos() SELECT * FROM RRHH.Turno ORDER BY Descripcion //
CREATE OR REPLACE PROCEDURE RRHH.LeerTurnoXId(p_idTurno INT) SELECT * FROM RRHH.Turno WHERE IDTurno = p_idTurno //
CREATE OR REPLACE PROCEDURE RRHH.Turno_Procesar(p_TurnoXML LONGTEXT)
BEGIN
  DECLARE v INT DEFAULT RRHH.Xv(p_TurnoXML, 'IDTurno');
  IF RRHH.Xv(p_TurnoXML, 'TipoTrans') = 'Borrado' THEN DELETE FROM RRHH.Turno WHERE IDTurno = v;
  ELSE
    REPLACE INTO RRHH.Turno VALUES (NULLIF(v, 0), RRHH.Xv(p_TurnoXML, 'Descripcion'), TIME(LEFT(RRHH.Xv(p_TurnoXML, 'HI'), 19)),
      TIME(LEFT(RRHH.Xv(p_TurnoXML, 'HF'), 19)), RRHH.Xv(p_TurnoXML, 'HorarioFlexible') = 'true', RRHH.Xv(p_TurnoXML, 'PermitoHoras'),
      RRHH.Xv(p_TurnoXML, 'CantidadHoras'));
    SET v = IF(v > 0, v, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerTurnoXId(v);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerJornadas() SELECT * FROM RRHH.Jornada ORDER BY Descripcion //
CREATE OR REPLACE PROCEDURE RRHH.LeerJornadaXId(p_idJornada INT) SELECT * FROM RRHH.Jornada WHERE IDJornada = p_idJornada //
CREATE OR REPLACE PROCEDURE RRHH.Jornada_Procesar(p_JornadaXML LONGTEXT)
BEGIN
  DECLARE v INT DEFAULT RRHH.Xv(p_JornadaXML, 'IDJornada');
  IF RRHH.Xv(p_JornadaXML, 'TipoTrans') = 'Borrado' THEN DELETE FROM RRHH.Jornada WHERE IDJornada = v;
  ELSE
    REPLACE INTO RRHH.Jornada VALUES (NULLIF(v, 0), RRHH.Xv(p_JornadaXML, 'Descripcion'), NULLIF(RRHH.Xv(p_JornadaXML, 'IdT1'), 0),
      NULLIF(RRHH.Xv(p_JornadaXML, 'IdT2'), 0), NULLIF(RRHH.Xv(p_JornadaXML, 'IdT3'), 0));
    SET v = IF(v > 0, v, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerJornadaXId(v);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerTiemposXFechaIdEmpleado(p_idEmpleado INT, p_fechaIni DATETIME, p_fechaFin DATETIME)
  SELECT * FROM RRHH.VTiempo WHERE IdEmpleado = p_idEmpleado AND DATE(Hora) BETWEEN DATE(p_fechaIni) AND DATE(p_fechaFin)
  ORDER BY Hora //
-- Los fichajes de todos los empleados entre las dos fechas.
CREATE OR REPLACE PROCEDURE RRHH.LeerTiemposXFecha(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
  SELECT * FROM RRHH.VTiempo WHERE DATE(Hora) BETWEEN DATE(p_fechaInicio) AND DATE(p_fechaFin) ORDER BY Hora, IdEmpleado //
CREATE OR REPLACE PROCEDURE RRHH.Tiempo_Procesar(p_TiempoXML LONGTEXT)
BEGIN
  DECLARE v INT DEFAULT RRHH.Xv(p_TiempoXML, 'IDTiempo');
  DECLARE c DATETIME DEFAULT IFNULL((SELECT Creacion FROM RRHH.TiempoJor WHERE IDTiempo = v), NOW());
  IF RRHH.Xv(p_TiempoXML, 'TipoTrans') = 'Borrado' THEN DELETE FROM RRHH.TiempoJor WHERE IDTiempo = v;
  ELSE
    REPLACE INTO RRHH.TiempoJor VALUES (NULLIF(v, 0), RRHH.Xv(p_TiempoXML, 'IdEmpleado'), IFNULL(RRHH.Xf(p_TiempoXML, 'Hora'), NOW()),
      RRHH.Xv(p_TiempoXML, 'Accion'), RRHH.Xv(p_TiempoXML, 'Latitud'), RRHH.Xv(p_TiempoXML, 'Longitud'),
      RRHH.Xv(p_TiempoXML, 'Localizacion'), RRHH.Xv(p_TiempoXML, 'IdTipoAusencia'), RRHH.Xv(p_TiempoXML, 'Dispositivo'), c);
    SET v = IF(v > 0, v, LAST_INSERT_ID());
  END IF;
  SELECT * FROM RRHH.VTiempo WHERE IDTiempo = v;
END //
CREATE OR REPLACE PROCEDURE RRHH.TiempoList_ActualizarLoc(p_TiemposListXML LONGTEXT)
BEGIN
  DECLARE i INT DEFAULT ExtractValue(p_TiemposListXML, 'count(/*/*)');
  WHILE i > 0 DO
    UPDATE RRHH.TiempoJor SET Localizacion = RRHH.Xv(p_TiemposListXML, CONCAT('*[', i, ']/Localizacion'))
      WHERE IDTiempo = RRHH.Xv(p_TiemposListXML, CONCAT('*[', i, ']/IDTiempo'));
    SET i = i - 1;
  END WHILE;
END //

-- Semanas ISO (lunes a domingo) desde la que contiene la fecha inicial hasta la que contiene la final.
CREATE OR REPLACE PROCEDURE RRHH.`LeerSemanasAño`(p_fechaIni DATETIME, p_fechaFin DATETIME)
  WITH RECURSIVE s(FI) AS (SELECT DATE(p_fechaIni) - INTERVAL WEEKDAY(DATE(p_fechaIni)) DAY
    UNION ALL SELECT FI + INTERVAL 7 DAY FROM s WHERE FI + INTERVAL 7 DAY <= DATE(p_fechaFin))
  SELECT WEEK(FI, 3) NS, CAST(FI AS DATETIME) FI, CAST(FI + INTERVAL 6 DAY AS DATETIME) FF FROM s //

-- Un día por fila: jornada del turno rotativo, ausencia, fichajes, horas extra y el festivo del calendario del
-- centro del empleado (las tres lecturas de calendario).
CREATE OR REPLACE PROCEDURE RRHH.CalendarioJornada(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
  WITH RECURSIVE d(F) AS (SELECT DATE(p_fechaInicio) UNION ALL SELECT F + INTERVAL 1 DAY FROM d WHERE F < DATE(p_fechaFin)),
  t AS (SELECT F, GROUP_CONCAT(TIME_FORMAT(HI, '%H:%i'), '-', TIME_FORMAT(HF, '%H:%i') ORDER BY HI SEPARATOR ' / ') Horario,
      SUM(IF(HorarioFlexible AND CantidadHoras IS NOT NULL, CantidadHoras * 60,
        TIMESTAMPDIFF(MINUTE, TIMESTAMP(F, HI), TIMESTAMP(F, HF) + INTERVAL (HF <= HI) DAY))) MJ,
      MIN(TIMESTAMP(F, HI)) HoraInicio, MAX(TIMESTAMP(F, HF) + INTERVAL (HF <= HI) DAY) HoraFin, MAX(HorarioFlexible) Fl
    FROM d JOIN RRHH.Jornada j ON j.IDJornada = RRHH.JornadaDia(p_idEmpleado, F)
    JOIN RRHH.Turno ON IDTurno IN (j.IdT1, j.IdT2, j.IdT3) GROUP BY F),
  k AS (SELECT F, M FROM (SELECT DATE(Hora) F, ROW_NUMBER() OVER w MOD 2 I, TIMESTAMPDIFF(MINUTE, Hora, LEAD(Hora) OVER w) M
      FROM RRHH.TiempoJor WHERE IdEmpleado = p_idEmpleado AND Hora < DATE(p_fechaFin) + INTERVAL 2 DAY WINDOW w AS (ORDER BY Hora)) p
    WHERE I = 1 AND F >= DATE(p_fechaInicio)),
  c AS (SELECT d.F, (SELECT ta.Descripcion FROM RRHH.Ausencia a JOIN RRHH.TipoAusencia ta ON ta.IDTipoAusencia = a.IdTipoAusencia
        WHERE a.IdEmpleado = p_idEmpleado AND d.F BETWEEN DATE(a.FechaIni) AND DATE(a.FechaFin) LIMIT 1) A, t.Horario, t.MJ,
      t.HoraInicio, t.HoraFin, t.Fl, (SELECT IFNULL(SUM(M), 0) FROM k WHERE k.F = d.F) MT, EXISTS (SELECT 1 FROM k WHERE k.F = d.F) HayT
    FROM d LEFT JOIN t ON t.F = d.F),
  r AS (SELECT c.*, IF(A IS NULL, IFNULL(MJ, 0), 0) MJ2 FROM c),
  h AS (SELECT r.*, MT - MJ2 Dif, (SELECT MinHorasExtra FROM RRHH.Configuracion LIMIT 1) X FROM r),
  q AS (SELECT h.*, IF(Dif >= GREATEST(IFNULL(X, 0), 1), Dif, 0) HE FROM h)
  SELECT CAST(F AS DATETIME) Fecha, e.IDEmpleado, TRIM(CONCAT_WS(' ', e.Nombre, e.Apellido1, e.Apellido2)) Empleado,
    (SELECT df.Descripcion FROM RRHH.Centro ce JOIN RRHH.DiaFestivo df ON df.IdCalendarioFestivo = ce.IdCalendarioFestivo
      WHERE ce.IDCentro = e.IdCentro AND F BETWEEN DATE(df.FechaInicio) AND DATE(df.FechaFin) LIMIT 1) DiaFestivo,
    A Ausencia, Horario, CAST(MJ2 AS SIGNED) MinutosJornada, CAST(MT AS SIGNED) MinutosTrabajados,
    CAST(Dif AS SIGNED) DifMinutos, IF(MJ IS NULL, NULL, RRHH.HHMM(MJ2)) HorasJornada, IF(HayT, RRHH.HHMM(MT), NULL) HorasTrabajadas,
    CAST(HE AS SIGNED) MinutosHE, RRHH.HHMM(HE) HorasExtra,
    ELT(WEEKDAY(F) + 1, 'Lunes', 'Martes', 'Miércoles', 'Jueves', 'Viernes', 'Sábado', 'Domingo') Dia,
    HoraInicio, HoraFin, IFNULL(Fl, 0) = 1 Flexible
  FROM q JOIN RRHH.Empleado e ON e.IDEmpleado = p_idEmpleado ORDER BY F //
CREATE OR REPLACE PROCEDURE RRHH.LeerCalendarioJornada(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
  CALL RRHH.CalendarioJornada(p_idEmpleado, p_fechaInicio, p_fechaFin) //
CREATE OR REPLACE PROCEDURE RRHH.LeerCalendarioJornadaRotativo(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
  CALL RRHH.CalendarioJornada(p_idEmpleado, p_fechaInicio, p_fechaFin) //
CREATE OR REPLACE PROCEDURE RRHH.LeerCalendarioJornadaRotativoEmpleado(p_idEmpleado INT, p_fechaInicio DATETIME, p_fechaFin DATETIME)
  CALL RRHH.CalendarioJornada(p_idEmpleado, p_fechaInicio, p_fechaFin) //

-- Todos los empleados del departamento/centro (NULL = cualquiera), con su turno del periodo o IDTurnoRotativo 0.
CREATE OR REPLACE PROCEDURE RRHH.LeerTurnosRotativosXIdDepartamentoYCentroEnPeriodo(p_idDepartamento INT, p_idCentro INT,
    p_periodo VARCHAR(10), p_nPeriodo INT, p_ano INT)
  SELECT IFNULL(r.IDTurnoRotativo, 0) IDTurnoRotativo, e.IDEmpleado IdEmpleado, p_periodo Periodo, p_nPeriodo NumeroPeriodo,
    p_ano `Año`, TRIM(CONCAT_WS(' ', e.Nombre, e.Apellido1, e.Apellido2)) NombreCompleto, r.IdJornadaLunes, r.IdJornadaMartes,
    r.IdJornadaMiercoles, r.IdJornadaJueves, r.IdJornadaViernes, r.IdJornadaSabado, r.IdJornadaDomingo
  FROM RRHH.Empleado e LEFT JOIN RRHH.TurnoRotativo r ON r.IdEmpleado = e.IDEmpleado AND r.Periodo <=> p_periodo
    AND r.NumeroPeriodo <=> p_nPeriodo AND r.`Año` = p_ano
  WHERE e.IdDepartamento = IFNULL(p_idDepartamento, e.IdDepartamento) AND e.IdCentro = IFNULL(p_idCentro, e.IdCentro)
  ORDER BY NombreCompleto //
CREATE OR REPLACE PROCEDURE RRHH.LeerTurnosRotativosXIdEmpleadoEnPeriodo(p_idEmpleado INT, p_periodo VARCHAR(10), p_nPeriodo INT, p_ano INT)
  SELECT * FROM RRHH.VTurnoRotativo WHERE IdEmpleado = p_idEmpleado AND Periodo <=> p_periodo AND NumeroPeriodo <=> p_nPeriodo
    AND `Año` = p_ano //
-- Con IDTurnoRotativo 0 guarda sobre el del mismo empleado y periodo si ya existe.
CREATE OR REPLACE PROCEDURE RRHH.TurnoRotativo_Procesar(p_TurnoRotativoXML LONGTEXT)
BEGIN
  DECLARE v INT DEFAULT RRHH.Xv(p_TurnoRotativoXML, 'IDTurnoRotativo');
  DECLARE e INT DEFAULT RRHH.Xv(p_TurnoRotativoXML, 'IdEmpleado');
  DECLARE p VARCHAR(10) DEFAULT RRHH.Xv(p_TurnoRotativoXML, 'Periodo');
  DECLARE n INT DEFAULT RRHH.Xv(p_TurnoRotativoXML, 'NumeroPeriodo');
  DECLARE a INT DEFAULT RRHH.Xv(p_TurnoRotativoXML, 'Año');
  IF v = 0 THEN
    SET v = IFNULL((SELECT MAX(IDTurnoRotativo) FROM RRHH.TurnoRotativo
      WHERE IdEmpleado = e AND Periodo <=> p AND NumeroPeriodo <=> n AND `Año` = a), 0);
  END IF;
  IF RRHH.Xv(p_TurnoRotativoXML, 'TipoTrans') = 'Borrado' THEN DELETE FROM RRHH.TurnoRotativo WHERE IDTurnoRotativo = v;
  ELSE
    REPLACE INTO RRHH.TurnoRotativo VALUES (NULLIF(v, 0), e, p, n, a, NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaLunes'), 0),
      NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaMartes'), 0), NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaMiercoles'), 0),
      NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaJueves'), 0), NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaViernes'), 0),
      NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaSabado'), 0), NULLIF(RRHH.Xv(p_TurnoRotativoXML, 'IdJornadaDomingo'), 0));
    SET v = IF(v > 0, v, LAST_INSERT_ID());
  END IF;
  SELECT * FROM RRHH.VTurnoRotativo WHERE IDTurnoRotativo = v;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerCierres() SELECT * FROM RRHH.CierreTurno ORDER BY FechaInicio DESC //
CREATE OR REPLACE PROCEDURE RRHH.LeerCierreActivo()
  SELECT * FROM RRHH.CierreTurno WHERE FechaFin IS NULL ORDER BY FechaInicio DESC LIMIT 1 //
CREATE OR REPLACE PROCEDURE RRHH.Cierre_Procesar(p_CierreXML LONGTEXT)
BEGIN
  DECLARE v INT DEFAULT RRHH.Xv(p_CierreXML, 'IDCierreTurno');
  IF RRHH.Xv(p_CierreXML, 'TipoTrans') = 'Borrado' THEN DELETE FROM RRHH.CierreTurno WHERE IDCierreTurno = v;
  ELSE
    REPLACE INTO RRHH.CierreTurno VALUES (NULLIF(v, 0), RRHH.Xv(p_CierreXML, 'Descripcion'), RRHH.Xf(p_CierreXML, 'FechaInicio'),
      RRHH.Xf(p_CierreXML, 'FechaFin'));
    SET v = IF(v > 0, v, LAST_INSERT_ID());
  END IF;
  SELECT * FROM RRHH.CierreTurno WHERE IDCierreTurno = v;
END //
-- Cierra el periodo abierto en p_fecha y abre el siguiente en p_nfecha; devuelve el nuevo.
CREATE OR REPLACE PROCEDURE RRHH.CerrarCierreTurno(p_idCierre INT, p_descripcion VARCHAR(200), p_fecha DATETIME,
    p_ndescripcion VARCHAR(200), p_nfecha DATETIME)
BEGIN
  UPDATE RRHH.CierreTurno SET FechaFin = p_fecha, Descripcion = IFNULL(p_descripcion, Descripcion)
    WHERE IDCierreTurno = p_idCierre AND FechaFin IS NULL;
  IF ROW_COUNT() = 0 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'El cierre no es el abierto'; END IF;
  INSERT INTO RRHH.CierreTurno VALUES (NULL, p_ndescripcion, p_nfecha, NULL);
  CALL RRHH.LeerCierreActivo();
END //
-- Borra el cierre abierto y vuelve a abrir el anterior; devuelve este.
CREATE OR REPLACE PROCEDURE RRHH.BorrarUltimoCierre(p_CierreXML LONGTEXT)
BEGIN
  DELETE FROM RRHH.CierreTurno WHERE IDCierreTurno = RRHH.Xv(p_CierreXML, 'IDCierreTurno') AND FechaFin IS NULL;
  IF ROW_COUNT() = 0 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'El cierre no es el abierto'; END IF;
  UPDATE RRHH.CierreTurno SET FechaFin = NULL ORDER BY FechaInicio DESC LIMIT 1;
  CALL RRHH.LeerCierreActivo();
END //

-- La jornada del empleado ese día (turno rotativo) y su turno: el que contiene p_fecha o, si no, el primero.
-- Un turno de la jornada del día anterior que pasa de la medianoche cuenta mientras no ha terminado.
CREATE OR REPLACE PROCEDURE RRHH.VerificarHorario(p_idEmpleado INT, p_fecha DATETIME)
  SELECT x.*, p_fecha >= HI AND p_fecha < HF EnHorario FROM (SELECT j.Descripcion Jornada, t.Descripcion Turno,
      TIMESTAMP(d.F, t.HI) HI, TIMESTAMP(d.F, t.HF) + INTERVAL (t.HF <= t.HI) DAY HF
    FROM (SELECT DATE(p_fecha) F UNION ALL SELECT DATE(p_fecha) - INTERVAL 1 DAY) d
    JOIN RRHH.Jornada j ON j.IDJornada = RRHH.JornadaDia(p_idEmpleado, d.F)
    JOIN RRHH.Turno t ON t.IDTurno IN (j.IdT1, j.IdT2, j.IdT3)) x
  WHERE DATE(HI) = DATE(p_fecha) OR p_fecha < HF ORDER BY EnHorario DESC, HI LIMIT 1 //
DELIMITER ;
