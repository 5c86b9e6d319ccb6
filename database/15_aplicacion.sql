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

CREATE OR REPLACE PROCEDURE Expedientes.LeerPathDocuExpeGen()
BEGIN
  SELECT PathDocuExpeGen FROM Expedientes.Configuracion LIMIT 1;
END //
DELIMITER ;
