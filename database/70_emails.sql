-- Mensajes internos de RRHH (EmailDA) y la plantilla de correo genérico.
DELIMITER //
CREATE OR REPLACE PROCEDURE RRHH.Email_Procesar(p_EmailXML LONGTEXT)
BEGIN
  DECLARE v_id INT DEFAULT IFNULL(NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/IDEmail'), ''), 0);
  DECLARE v_destino TEXT DEFAULT NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/IdsEmpleadosDestino'), '');
  DECLARE v_emails TEXT DEFAULT NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/EmailsDestino'), '');
  SET v_destino = IFNULL(v_destino, NULLIF(REPLACE(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/Empleados/Empleado/IDEmpleado'), ' ', ','), ''));
  SET v_emails = IFNULL(v_emails, NULLIF(REPLACE(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/Empleados/Empleado/Email'), ' ', ','), ''));
  IF v_id <= 0 THEN
    INSERT INTO RRHH.EmailRRHH (IdEmpleado, IdsEmpleadosDestino, IdsVerificados, EmailsDestino, Asunto, Mensaje)
    VALUES (IFNULL(NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/IdEmpleado'), ''), 0), v_destino,
            NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/IdsVerificados'), ''), v_emails,
            Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/Asunto'), Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/Mensaje'));
    SET v_id = LAST_INSERT_ID();
  ELSE
    UPDATE RRHH.EmailRRHH SET IdsEmpleadosDestino = IFNULL(v_destino, IdsEmpleadosDestino),
      EmailsDestino = IFNULL(v_emails, EmailsDestino),
      IdsVerificados = NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/IdsVerificados'), ''),
      Asunto = IFNULL(NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/Asunto'), ''), Asunto),
      Mensaje = IFNULL(NULLIF(Aplicacion.ValorXml(p_EmailXML, '/EmailRRHH/Mensaje'), ''), Mensaje)
    WHERE IDEmail = v_id;
  END IF;
  SELECT * FROM RRHH.EmailRRHH WHERE IDEmail = v_id;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerEmailXId(p_idEmail INT)
BEGIN
  SELECT * FROM RRHH.EmailRRHH WHERE IDEmail = p_idEmail;
END //

-- Enviados por el empleado.
CREATE OR REPLACE PROCEDURE RRHH.LeerEmailsXIdEmpleado(p_idEmpleado INT)
BEGIN
  SELECT * FROM RRHH.EmailRRHH WHERE IdEmpleado = p_idEmpleado ORDER BY FechaCreacion DESC, IDEmail DESC;
END //

-- Recibidos por el empleado que aún no ha visto.
CREATE OR REPLACE PROCEDURE RRHH.LeerEmailsRecibidosSinVerXIdEmpleado(p_idEmpleado INT)
BEGIN
  SELECT * FROM RRHH.EmailRRHH
  WHERE FIND_IN_SET(p_idEmpleado, IdsEmpleadosDestino) AND NOT FIND_IN_SET(p_idEmpleado, IFNULL(IdsVerificados, ''))
  ORDER BY FechaCreacion DESC, IDEmail DESC;
END //

-- Una página (desde 1; tampag 0 = todo) de los mensajes enviados (recibidos = 0) o recibidos por el
-- empleado entre las fechas, de los remitentes de la lista y, si no vistos = 1, solo los no vistos;
-- después el número de páginas.
CREATE OR REPLACE PROCEDURE RRHH.PaginaEmails(p_idEmpleado INT, p_recibidos BOOL, p_fechaInicio VARCHAR(30),
  p_fechaFin VARCHAR(30), p_pagina INT, p_tampag INT, p_empleados TEXT, p_vistos BOOL)
BEGIN
  DECLARE v_tam INT DEFAULT IF(p_tampag > 0, p_tampag, 1000000);
  DECLARE v_desde INT DEFAULT GREATEST(IFNULL(p_pagina, 1) - 1, 0) * v_tam;
  SET p_fechaInicio = Aplicacion.FechaTexto(p_fechaInicio), p_fechaFin = Aplicacion.FechaTexto(p_fechaFin);
  CREATE OR REPLACE TEMPORARY TABLE RRHH.tmpEmails AS
    SELECT * FROM RRHH.EmailRRHH
    WHERE IF(p_recibidos, FIND_IN_SET(p_idEmpleado, IdsEmpleadosDestino)
                          AND (p_vistos OR NOT FIND_IN_SET(p_idEmpleado, IFNULL(IdsVerificados, ''))),
             IdEmpleado = p_idEmpleado)
      AND (IFNULL(p_fechaInicio, '') = '' OR FechaCreacion >= p_fechaInicio)
      AND (IFNULL(p_fechaFin, '') = '' OR FechaCreacion < DATE(p_fechaFin) + INTERVAL 1 DAY)
      AND (IFNULL(p_empleados, '') = '' OR FIND_IN_SET(IdEmpleado, p_empleados));
  SELECT * FROM RRHH.tmpEmails ORDER BY FechaCreacion DESC, IDEmail DESC LIMIT v_desde, v_tam;
  SELECT CEIL(COUNT(*) / v_tam) AS PaginasTotales FROM RRHH.tmpEmails;
  DROP TEMPORARY TABLE RRHH.tmpEmails;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerBandejaEntradaEmailsPaginada(p_idEmpleado INT, p_fechaInicio VARCHAR(30),
  p_fechaFin VARCHAR(30), p_pagina INT, p_tampag INT, p_empleados TEXT, p_vistos BOOL)
BEGIN
  CALL RRHH.PaginaEmails(p_idEmpleado, 1, p_fechaInicio, p_fechaFin, p_pagina, p_tampag, p_empleados, p_vistos);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerEmailsXIdEmpleadoPaginado(p_idEmpleado INT, p_fechaInicio VARCHAR(30),
  p_fechaFin VARCHAR(30), p_pagina INT, p_tampag INT)
BEGIN
  CALL RRHH.PaginaEmails(p_idEmpleado, 0, p_fechaInicio, p_fechaFin, p_pagina, p_tampag, NULL, 1);
END //

-- La cuenta de correo por defecto y la plantilla genérica.
CREATE OR REPLACE PROCEDURE RRHH.LeerEnviarEmailGenerico()
BEGIN
  SELECT c.*, f.EmailGenerico FROM RRHH.Cuenta c JOIN RRHH.Configuracion f WHERE c.Defecto = 1 LIMIT 1;
END //
DELIMITER ;
