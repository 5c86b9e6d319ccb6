-- Requests: save/delete (SolicitudDA.ProcesarSolicitud), notice data (GenericoDA), attached files.
SET NAMES utf8mb4;
DELIMITER //
-- Borrado deletes the request and its children; otherwise stores the request as sent. A new one
-- (IDSolicitud 0) gets FechaCreacion now and, where left at 0, department, role and checks from
-- its type and the supervisor of the employee when the type asks for one. Returns LeerSolicitudXId.
CREATE OR REPLACE PROCEDURE RRHH.Solicitud_Procesar(p_SolicitudXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_SolicitudXML;
  DECLARE i INT DEFAULT ExtractValue(x, '/*/IDSolicitud');
  IF ExtractValue(x, '/*/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.Solicitud WHERE IDSolicitud = i;
    DELETE FROM RRHH.DocuSoli WHERE IdSolicitud = i;
    DELETE FROM RRHH.ImagenSoli WHERE IdSolicitud = i;
    DELETE FROM RRHH.LogSolicitud WHERE IdSolicitud = i;
  ELSE
    REPLACE INTO RRHH.Solicitud SET IDSolicitud = NULLIF(i, 0),
      IdTipoSolicitud = ExtractValue(x, '/*/IdTipoSolicitud'), IdEmpleado = ExtractValue(x, '/*/IdEmpleado'),
      IdDepartamento = ExtractValue(x, '/*/IdDepartamento'), IdRol = ExtractValue(x, '/*/IdRol'),
      IdSupervisor = ExtractValue(x, '/*/IdSupervisor'), IdAusencia = ExtractValue(x, '/*/IdAusencia'),
      Descripcion = Aplicacion.ValorXml(x, '/*/Descripcion'),
      FechaCreacion = IF(i > 0, Aplicacion.FechaXml(x, '/*/FechaCreacion'), NOW()),
      FechaInicio = Aplicacion.FechaXml(x, '/*/FechaInicio'), FechaFin = Aplicacion.FechaXml(x, '/*/FechaFin'),
      Dias = ExtractValue(x, '/*/Dias'), ReqAprobacion = ExtractValue(x, '/*/ReqAprobacion') = 'true',
      ReqAprobacionSupervisor = ExtractValue(x, '/*/ReqAprobacionSupervisor') = 'true',
      EmailInformativo = ExtractValue(x, '/*/EmailInformativo') = 'true',
      AprobacionSupervisor = ExtractValue(x, '/*/AprobacionSupervisor') = 'true',
      NVerificaciones = ExtractValue(x, '/*/NVerificaciones'), Verificaciones = ExtractValue(x, '/*/Verificaciones'),
      IdVerificados = ExtractValue(x, '/*/IdVerificados'), IdDenegado = ExtractValue(x, '/*/IdDenegado'),
      RazonDenegado = Aplicacion.ValorXml(x, '/*/RazonDenegado'), Estado = IFNULL(NULLIF(ExtractValue(x, '/*/Estado'), ''), 'P'),
      Libre = ExtractValue(x, '/*/Libre') = 'true', DocumentoAdjunto = ExtractValue(x, '/*/DocumentoAdjunto') = 'true',
      IdsDocumentoVisto = ExtractValue(x, '/*/IdsDocumentoVisto'), NuevoDoc = ExtractValue(x, '/*/NuevoDoc') = 'true',
      IdWhatsapp = NULLIF(ExtractValue(x, '/*/IdWhatsapp'), '');
    IF i = 0 THEN
      SET i = LAST_INSERT_ID();
      UPDATE RRHH.Solicitud s JOIN RRHH.TipoSolicitud t ON t.IDTipoSolicitud = s.IdTipoSolicitud
        LEFT JOIN RRHH.Empleado e ON e.IDEmpleado = s.IdEmpleado
      SET s.IdDepartamento = IF(s.IdDepartamento, s.IdDepartamento, t.IdDepartamento),
        s.IdRol = IF(s.IdRol, s.IdRol, t.IdRol), s.NVerificaciones = IF(s.NVerificaciones, s.NVerificaciones, t.NVerificaciones),
        s.IdSupervisor = IF(s.IdSupervisor OR NOT t.Supervisor, s.IdSupervisor, IFNULL(e.Supervisor, 0)),
        s.ReqAprobacion = s.ReqAprobacion OR t.ReqAprobacion, s.EmailInformativo = s.EmailInformativo OR t.EmailInformativo,
        s.ReqAprobacionSupervisor = s.ReqAprobacionSupervisor OR t.ReqAprobacionSupervisor,
        s.DocumentoAdjunto = s.DocumentoAdjunto OR t.DocumentoAdjunto, s.Libre = s.Libre OR t.Libre
      WHERE s.IDSolicitud = i;
    END IF;
  END IF;
  CALL RRHH.LeerSolicitudXId(i);
END //

-- Notice data of a request: account + templates + WhatsApp settings; its approvers (role IdRol or
-- its supervisor); the requester's roles, external departments, day balances; the requester; the type.
CREATE OR REPLACE PROCEDURE RRHH.LeerEmpleadosEnviarEmailSolicitud(p_idSolicitud INT)
BEGIN
  DECLARE v_emp INT DEFAULT (SELECT IdEmpleado FROM RRHH.Solicitud WHERE IDSolicitud = p_idSolicitud);
  SELECT c.*, f.* FROM RRHH.Cuenta c JOIN RRHH.Configuracion f WHERE c.Defecto = 1;
  SELECT e.* FROM RRHH.Empleado e JOIN RRHH.Solicitud s ON s.IDSolicitud = p_idSolicitud
  WHERE FIND_IN_SET(s.IdRol, e.Roles) OR e.IDEmpleado = s.IdSupervisor;
  SELECT r.* FROM RRHH.Rol r JOIN RRHH.Empleado e ON e.IDEmpleado = v_emp WHERE FIND_IN_SET(r.IDRol, e.Roles);
  SELECT * FROM RRHH.DepartamentoExterno WHERE IdEmpleado = v_emp;
  SELECT * FROM RRHH.DiaEmpleado WHERE IdEmpleado = v_emp;
  SELECT * FROM RRHH.Empleado WHERE IDEmpleado = v_emp;
  SELECT t.* FROM RRHH.TipoSolicitud t JOIN RRHH.Solicitud s ON s.IdTipoSolicitud = t.IDTipoSolicitud
  WHERE s.IDSolicitud = p_idSolicitud;
END //

-- Attaches the stored files (DocSave set) to p_idSolicitud: images to ImagenSoli, the rest to DocuSoli.
CREATE OR REPLACE PROCEDURE RRHH.Solicitud_InsertarDocumentos(p_idSolicitud INT, p_docs LONGTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE d VARCHAR(60);
  WHILE i <= ExtractValue(p_docs, 'count(/ArrayOfDocuSoli/DocuSoli)') DO
    SET d = CONCAT('/ArrayOfDocuSoli/DocuSoli[', i, ']/');
    IF ExtractValue(p_docs, CONCAT(d, 'DocSave')) = '' THEN
      DO 0;
    ELSEIF ExtractValue(p_docs, CONCAT(d, 'EsImagen')) = 'true' THEN
      INSERT INTO RRHH.ImagenSoli (IdSolicitud, Titulo, Url, FullPath) VALUES (p_idSolicitud,
        Aplicacion.ValorXml(p_docs, CONCAT(d, 'Descripcion')), Aplicacion.ValorXml(p_docs, CONCAT(d, 'DocSave')),
        Aplicacion.ValorXml(p_docs, CONCAT(d, 'FullPath')));
    ELSE
      INSERT INTO RRHH.DocuSoli (IdSolicitud, DocSave, OriginalFN, Descripcion, FullPath) VALUES (p_idSolicitud,
        Aplicacion.ValorXml(p_docs, CONCAT(d, 'DocSave')), Aplicacion.ValorXml(p_docs, CONCAT(d, 'OriginalFN')),
        Aplicacion.ValorXml(p_docs, CONCAT(d, 'Descripcion')), Aplicacion.ValorXml(p_docs, CONCAT(d, 'FullPath')));
    END IF;
    SET i = i + 1;
  END WHILE;
END //
DELIMITER ;
