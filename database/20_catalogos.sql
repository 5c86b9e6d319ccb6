-- Catalogues (departments, teams, request/absence types, day allowances), start-up look, settings,
-- home page and the generic readers. *_Procesar: TipoTrans Borrado deletes; else ID 0 inserts, ID > 0 replaces the row.
SET NAMES utf8mb4;

-- Objects the generic readers read: logical entity name (C# filler) -> view or table.
CREATE OR REPLACE VIEW Aplicacion.VTiposAusencia AS SELECT IDTipoAusencia AS ID, Descripcion, Activo FROM RRHH.TipoAusencia;
CREATE TABLE IF NOT EXISTS Aplicacion.EntidadLectura (Entidad VARCHAR(100) PRIMARY KEY, Vista VARCHAR(200) NOT NULL);
INSERT IGNORE INTO Aplicacion.EntidadLectura VALUES ('TipoDoc', 'Aplicacion.VTiposAusencia');

DELIMITER //
CREATE OR REPLACE PROCEDURE RRHH.LeerDepartamentos()
BEGIN
  SELECT * FROM RRHH.Rol;
  SELECT * FROM RRHH.Departamento;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerDepartamentoXId(p_idDepartamento INT)
BEGIN
  SELECT r.* FROM RRHH.Rol r JOIN RRHH.Departamento d ON FIND_IN_SET(r.IDRol, d.Roles) WHERE d.IDDepartamento = p_idDepartamento;
  SELECT * FROM RRHH.Departamento WHERE IDDepartamento = p_idDepartamento;
END //

CREATE OR REPLACE PROCEDURE RRHH.Departamento_Procesar(p_DepartamentoXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_DepartamentoXML;
  DECLARE i INT DEFAULT Aplicacion.ValorXml(x, '/*/IDDepartamento');
  IF Aplicacion.ValorXml(x, '/*/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.Departamento WHERE IDDepartamento = i;
  ELSE
    REPLACE INTO RRHH.Departamento SET IDDepartamento = NULLIF(i, 0), Descripcion = Aplicacion.ValorXml(x, '/*/Descripcion'),
      IdResponsable = Aplicacion.ValorXml(x, '/*/IdResponsable'), Roles = Aplicacion.ValorXml(x, '/*/Roles'),
      RecibeNotificacion = Aplicacion.ValorXml(x, '/*/RecibeNotificacion') = 'true', Activo = Aplicacion.ValorXml(x, '/*/Activo') = 'true';
    SET i = IF(i > 0, i, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerDepartamentoXId(i);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerEquipos()
BEGIN
  SELECT * FROM RRHH.Equipo;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerEquipoXId(p_idEquipo INT)
BEGIN
  SELECT * FROM RRHH.Equipo WHERE IDEquipo = p_idEquipo;
END //

CREATE OR REPLACE PROCEDURE RRHH.Equipo_Procesar(p_EquipoXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_EquipoXML;
  DECLARE i INT DEFAULT Aplicacion.ValorXml(x, '/*/IDEquipo');
  IF Aplicacion.ValorXml(x, '/*/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.Equipo WHERE IDEquipo = i;
  ELSE
    REPLACE INTO RRHH.Equipo SET IDEquipo = NULLIF(i, 0), Nombre = Aplicacion.ValorXml(x, '/*/Nombre');
    SET i = IF(i > 0, i, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerEquipoXId(i);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerTiposSolicitud()
BEGIN
  SELECT * FROM RRHH.TipoSolicitud;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerTipoSolicitudXId(p_idTipoSolicitud INT)
BEGIN
  SELECT * FROM RRHH.TipoSolicitud WHERE IDTipoSolicitud = p_idTipoSolicitud;
END //

CREATE OR REPLACE PROCEDURE RRHH.TipoSolicitud_Procesar(p_TipoSolicitudXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_TipoSolicitudXML;
  DECLARE i INT DEFAULT Aplicacion.ValorXml(x, '/*/IDTipoSolicitud');
  IF Aplicacion.ValorXml(x, '/*/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.TipoSolicitud WHERE IDTipoSolicitud = i;
  ELSE
    REPLACE INTO RRHH.TipoSolicitud SET IDTipoSolicitud = NULLIF(i, 0),
      IdTipoAusencia = NULLIF(Aplicacion.ValorXml(x, '/*/IdTipoAusencia'), ''), Descripcion = Aplicacion.ValorXml(x, '/*/Descripcion'),
      DiasMinimos = Aplicacion.ValorXml(x, '/*/DiasMinimos'), DiasMaximos = Aplicacion.ValorXml(x, '/*/DiasMaximos'),
      ColorSoli = Aplicacion.ValorXml(x, '/*/ColorSoli'), Pre = Aplicacion.ValorXml(x, '/*/Pre') = 'true',
      IdDepartamento = Aplicacion.ValorXml(x, '/*/IdDepartamento'), IdRol = Aplicacion.ValorXml(x, '/*/IdRol'),
      NVerificaciones = Aplicacion.ValorXml(x, '/*/NVerificaciones'), Supervisor = Aplicacion.ValorXml(x, '/*/Supervisor') = 'true',
      ReqAprobacionSupervisor = Aplicacion.ValorXml(x, '/*/ReqAprobacionSupervisor') = 'true',
      ReqAprobacion = Aplicacion.ValorXml(x, '/*/ReqAprobacion') = 'true',
      EmailInformativo = Aplicacion.ValorXml(x, '/*/EmailInformativo') = 'true',
      DocumentoAdjunto = Aplicacion.ValorXml(x, '/*/DocumentoAdjunto') = 'true', Activo = Aplicacion.ValorXml(x, '/*/Activo') = 'true',
      Libre = Aplicacion.ValorXml(x, '/*/Libre') = 'true', DiasEmple = Aplicacion.ValorXml(x, '/*/DiasEmple') = 'true';
    SET i = IF(i > 0, i, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerTipoSolicitudXId(i);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerTiposAusencia()
BEGIN
  SELECT * FROM RRHH.TipoAusencia;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerTipoAusenciaXId(p_idTipoAusencia INT)
BEGIN
  SELECT * FROM RRHH.TipoAusencia WHERE IDTipoAusencia = p_idTipoAusencia;
END //

CREATE OR REPLACE PROCEDURE RRHH.TipoAusencia_Procesar(p_TipoAusenciaXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_TipoAusenciaXML;
  DECLARE i INT DEFAULT Aplicacion.ValorXml(x, '/*/IDTipoAusencia');
  IF Aplicacion.ValorXml(x, '/*/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.TipoAusencia WHERE IDTipoAusencia = i;
  ELSE
    REPLACE INTO RRHH.TipoAusencia SET IDTipoAusencia = NULLIF(i, 0), Descripcion = Aplicacion.ValorXml(x, '/*/Descripcion'),
      Activo = Aplicacion.ValorXml(x, '/*/Activo') = 'true', Solicitable = Aplicacion.ValorXml(x, '/*/Solicitable') = 'true',
      PorHoras = Aplicacion.ValorXml(x, '/*/PorHoras') = 'true', Comunicable = Aplicacion.ValorXml(x, '/*/Comunicable') = 'true',
      Whatsapp = Aplicacion.ValorXml(x, '/*/Whatsapp') = 'true', Color = Aplicacion.ValorXml(x, '/*/Color'),
      DiasMin = Aplicacion.ValorXml(x, '/*/DiasMin'), DiasMax = Aplicacion.ValorXml(x, '/*/DiasMax'),
      SinMax = Aplicacion.ValorXml(x, '/*/SinMax') = 'true', VerEnGreetings = Aplicacion.ValorXml(x, '/*/VerEnGreetings') = 'true';
    SET i = IF(i > 0, i, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerTipoAusenciaXId(i);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerDiaEmpleadoXId(p_idDiaEmpleado INT)
BEGIN
  SELECT * FROM RRHH.DiaEmpleado WHERE IDDiaEmpleado = p_idDiaEmpleado;
END //

-- The pending days are the database's: DiasMax - DiasUsados.
CREATE OR REPLACE PROCEDURE RRHH.DiasEmpleado_Procesar(p_DiaEmpleadoXML LONGTEXT)
BEGIN
  DECLARE x LONGTEXT DEFAULT p_DiaEmpleadoXML;
  DECLARE i INT DEFAULT Aplicacion.ValorXml(x, '/*/IDDiaEmpleado');
  IF Aplicacion.ValorXml(x, '/*/TipoTrans') = 'Borrado' THEN
    DELETE FROM RRHH.DiaEmpleado WHERE IDDiaEmpleado = i;
  ELSE
    REPLACE INTO RRHH.DiaEmpleado SET IDDiaEmpleado = NULLIF(i, 0), IdTipo = Aplicacion.ValorXml(x, '/*/IdTipo'),
      IdPeriodo = Aplicacion.ValorXml(x, '/*/IdPeriodo'), IdEmpleado = Aplicacion.ValorXml(x, '/*/IdEmpleado'),
      DiasMin = Aplicacion.ValorXml(x, '/*/DiasMin'), DiasMax = Aplicacion.ValorXml(x, '/*/DiasMax'),
      DiasUsados = Aplicacion.ValorXml(x, '/*/DiasUsados'), DiasPend = DiasMax - DiasUsados,
      Informativa = Aplicacion.ValorXml(x, '/*/Informativa') = 'true';
    SET i = IF(i > 0, i, LAST_INSERT_ID());
  END IF;
  CALL RRHH.LeerDiaEmpleadoXId(i);
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerConfiguracion()
BEGIN
  SELECT * FROM RRHH.Configuracion WHERE IDConfiguracion = 1;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerHtmlInicio(p_idEmpleado INT)
BEGIN
  SELECT Html FROM RRHH.Configuracion WHERE IDConfiguracion = 1;
END //

-- The look pivoted into one row (an unset name is NULL), then the companies and the operations.
CREATE OR REPLACE PROCEDURE WebB.ValoresInicio_Leer()
BEGIN
  SELECT MAX(IF(Nombre='FondoInicio',Valor,NULL))FondoInicio, MAX(IF(Nombre='LogoInicio',Valor,NULL))LogoInicio,
    MAX(IF(Nombre='NombreEmpresa',Valor,NULL))NombreEmpresa, MAX(IF(Nombre='HeaderLoginColor1',Valor,NULL))HeaderLoginColor1,
    MAX(IF(Nombre='HeaderLoginColor2',Valor,NULL))HeaderLoginColor2, MAX(IF(Nombre='BtnBackgroundInicio',Valor,NULL))BtnBackgroundInicio,
    MAX(IF(Nombre='BtnColorInicio',Valor,NULL))BtnColorInicio, MAX(IF(Nombre='LogoIcono',Valor,NULL))LogoIcono,
    MAX(IF(Nombre='LogoFondoPantalla',Valor,NULL))LogoFondoPantalla, MAX(IF(Nombre='FondoNav',Valor,NULL))FondoNav,
    MAX(IF(Nombre='FondoNavSup',Valor,NULL))FondoNavSup, MAX(IF(Nombre='ColorFontSup',Valor,NULL))ColorFontSup,
    MAX(IF(Nombre='ColorFont',Valor,NULL))ColorFont, MAX(IF(Nombre='CardBorder',Valor,NULL))CardBorder,
    MAX(IF(Nombre='CardBackgroundHeader',Valor,NULL))CardBackgroundHeader, MAX(IF(Nombre='CardTextHeader',Valor,NULL))CardTextHeader,
    MAX(IF(Nombre='CardTextColor',Valor,NULL))CardTextColor, MAX(IF(Nombre='CardBorderInterior',Valor,NULL))CardBorderInterior,
    MAX(IF(Nombre='CardH2Color',Valor,NULL))CardH2Color, MAX(IF(Nombre='CalendTextColor',Valor,NULL))CalendTextColor,
    MAX(IF(Nombre='Border',Valor,NULL))Border, MAX(IF(Nombre='BtnBackground',Valor,NULL))BtnBackground,
    MAX(IF(Nombre='BtnColor',Valor,NULL))BtnColor, MAX(IF(Nombre='BtnColorBorder',Valor,NULL))BtnColorBorder,
    MAX(IF(Nombre='BtnBackgroundCancelar',Valor,NULL))BtnBackgroundCancelar, MAX(IF(Nombre='BtnColorCancelar',Valor,NULL))BtnColorCancelar,
    MAX(IF(Nombre='BtnColorBorderCancelar',Valor,NULL))BtnColorBorderCancelar
  FROM WebB.ValoresInicio;
  SELECT * FROM WebB.Empresa ORDER BY IDEmpresa;
  SELECT * FROM WebB.Operacion ORDER BY IdOperacion;
END //

-- p_Valores: <ArrayOfAtributoInicio><AtributoInicio><Nombre/><Valor/></AtributoInicio>...; no Valor clears it.
CREATE OR REPLACE PROCEDURE WebB.ValoresInicio_Procesar(p_Valores LONGTEXT)
BEGIN
  DECLARE k INT DEFAULT Aplicacion.ValorXml(p_Valores, 'count(/*/AtributoInicio)');
  WHILE k > 0 DO
    REPLACE INTO WebB.ValoresInicio VALUES (Aplicacion.ValorXml(p_Valores, CONCAT('/*/AtributoInicio[', k, ']/Nombre')),
      NULLIF(Aplicacion.ValorXml(p_Valores, CONCAT('/*/AtributoInicio[', k, ']/Valor')), ''));
    SET k = k - 1;
  END WHILE;
  CALL WebB.ValoresInicio_Leer();
END //

-- Generic list: the row count, then the page (bounds as parameters) of @entidad filtered by the
-- condition text ConstruirClausulaWhere built.
CREATE OR REPLACE PROCEDURE Aplicacion.LecturaGenerica(p_orderBy VARCHAR(200), p_tipoOrden VARCHAR(10), p_pagina INT,
  p_tamanoPagina INT, p_sqlWhere TEXT, p_entidad VARCHAR(200), p_paginacion BOOL)
BEGIN
  SET @w = IF(IFNULL(p_sqlWhere, '') = '', '', CONCAT(' WHERE ', p_sqlWhere));
  SET @s = CONCAT('SELECT COUNT(*) AS RecCount FROM ', p_entidad, @w);
  PREPARE s FROM @s;
  EXECUTE s;
  SET @s = CONCAT('SELECT * FROM ', p_entidad, @w,
    IF(IFNULL(p_orderBy, '') = '', '', CONCAT(' ORDER BY ', p_orderBy, ' ', IFNULL(p_tipoOrden, ''))));
  IF p_paginacion AND p_tamanoPagina > 0 THEN
    SET @s = CONCAT(@s, ' LIMIT ?, ?'), @o = (GREATEST(p_pagina, 1) - 1) * p_tamanoPagina, @n = p_tamanoPagina;
    PREPARE s FROM @s;
    EXECUTE s USING @o, @n;
  ELSE
    PREPARE s FROM @s;
    EXECUTE s;
  END IF;
  DEALLOCATE PREPARE s;
END //

-- One record of the object mapped from the entity name, by key column and value.
CREATE OR REPLACE PROCEDURE Aplicacion.LeerUno(p_entidad VARCHAR(200), p_valor VARCHAR(400), p_campoClave VARCHAR(200))
BEGIN
  SET @s = CONCAT('SELECT * FROM ', IFNULL((SELECT Vista FROM Aplicacion.EntidadLectura WHERE Entidad = p_entidad), p_entidad),
    ' WHERE ', IFNULL(p_campoClave, '0'), ' = ? LIMIT 1'), @v = p_valor;
  PREPARE s FROM @s;
  EXECUTE s USING @v;
  DEALLOCATE PREPARE s;
END //
DELIMITER ;
