-- Comprobación de conexión, lectura de XML y carpeta raíz de los documentos externos.
DELIMITER //
CREATE OR REPLACE PROCEDURE Aplicacion.PruebaConexion()
BEGIN
  SELECT 1 AS Ok;
END //

-- Valor de un nodo del XML con las entidades (&lt; &gt; &quot; &apos; &amp;) ya traducidas,
-- que ExtractValue deja tal cual.
CREATE OR REPLACE FUNCTION Aplicacion.ValorXml(x LONGTEXT, ruta VARCHAR(300)) RETURNS LONGTEXT DETERMINISTIC
  RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(x, ruta), '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', "'"), '&amp;', '&') //

-- Fecha de un nodo del XML sin la zona horaria que XmlSerializer añade (Z, +01:00), que DATETIME no admite.
CREATE OR REPLACE FUNCTION Aplicacion.FechaXml(x LONGTEXT, ruta VARCHAR(300)) RETURNS VARCHAR(19) DETERMINISTIC
  RETURN LEFT(ExtractValue(x, ruta), 19) //

-- Fecha que el cliente da como texto, en las formas que SQL Server lee (yyyy-MM-dd o MM/dd/yyyy, con o sin
-- hora); vacía o NULL = sin límite.
CREATE OR REPLACE FUNCTION Aplicacion.FechaTexto(t VARCHAR(40)) RETURNS DATETIME DETERMINISTIC
  RETURN IF(t LIKE '%/%', STR_TO_DATE(t, '%m/%d/%Y %H:%i:%s'), CAST(NULLIF(t, '') AS DATETIME)) //

CREATE OR REPLACE PROCEDURE Expedientes.LeerPathDocuExpeGen()
BEGIN
  SELECT PathDocuExpeGen FROM Expedientes.Configuracion LIMIT 1;
END //
DELIMITER ;
