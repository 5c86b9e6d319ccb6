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

CREATE OR REPLACE PROCEDURE Expedientes.LeerPathDocuExpeGen()
BEGIN
  SELECT PathDocuExpeGen FROM Expedientes.Configuracion LIMIT 1;
END //
DELIMITER ;
