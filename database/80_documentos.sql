-- Documentos externos adjuntos a cualquier entidad (Origen, IdOrigen).
DELIMITER //
CREATE OR REPLACE PROCEDURE Aplicacion.DocumentoExt_Procesar(p_DocXML LONGTEXT)
BEGIN
  DECLARE v_id INT DEFAULT IFNULL(NULLIF(Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/IDDocumentoExt'), ''), 0);
  DECLARE v_fecha VARCHAR(19) DEFAULT Aplicacion.FechaXml(p_DocXML, '/DocumentoExt/Fecha');
  IF Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/TipoTrans') = 'Borrado' THEN
    DELETE FROM Aplicacion.DocumentoExt WHERE IDDocumentoExt = v_id;
  ELSEIF v_id <= 0 THEN
    INSERT INTO Aplicacion.DocumentoExt (IdTipoDocumento, Descripcion, Documento, DocSave, Fecha, Origen, IdOrigen)
    VALUES (IFNULL(NULLIF(Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/IdTipoDocumento'), ''), 0),
            Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/Descripcion'), Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/Documento'),
            Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/DocSave'), IF(v_fecha LIKE '0001%' OR v_fecha = '', NOW(), v_fecha),
            Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/Origen'), IFNULL(NULLIF(Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/IdOrigen'), ''), 0));
    SET v_id = LAST_INSERT_ID();
  ELSE
    UPDATE Aplicacion.DocumentoExt SET Descripcion = Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/Descripcion'),
      IdTipoDocumento = IFNULL(NULLIF(Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/IdTipoDocumento'), ''), 0),
      Documento = IFNULL(NULLIF(Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/Documento'), ''), Documento),
      DocSave = IFNULL(NULLIF(Aplicacion.ValorXml(p_DocXML, '/DocumentoExt/DocSave'), ''), DocSave)
    WHERE IDDocumentoExt = v_id;
  END IF;
  SELECT v_id AS IdDocumentoExt;
END //

CREATE OR REPLACE PROCEDURE Aplicacion.LeerDocumentosExternos(p_origen VARCHAR(100), p_idOrigen INT)
BEGIN
  SELECT IDDocumentoExt, IdTipoDocumento AS IDTipoDocumento, Descripcion, Documento, DocSave, Fecha
  FROM Aplicacion.DocumentoExt
  WHERE (p_origen IS NULL OR Origen = p_origen) AND IdOrigen = p_idOrigen ORDER BY Fecha, IDDocumentoExt;
END //

-- Borra el documento y devuelve el nombre con que se guardó su fichero.
CREATE OR REPLACE PROCEDURE Aplicacion.BorrarDocuExt(p_idDoc INT)
BEGIN
  DECLARE v_docSave VARCHAR(300);
  SELECT DocSave INTO v_docSave FROM Aplicacion.DocumentoExt WHERE IDDocumentoExt = p_idDoc;
  DELETE FROM Aplicacion.DocumentoExt WHERE IDDocumentoExt = p_idDoc;
  IF ROW_COUNT() > 0 THEN
    SELECT v_docSave AS DocSave;
  END IF;
END //
DELIMITER ;
