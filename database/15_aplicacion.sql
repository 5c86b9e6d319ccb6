-- Comprobación de conexión y carpeta raíz de los documentos externos.
DELIMITER //
CREATE OR REPLACE PROCEDURE Aplicacion.PruebaConexion()
BEGIN
  SELECT 1 AS Ok;
END //

CREATE OR REPLACE PROCEDURE Expedientes.LeerPathDocuExpeGen()
BEGIN
  SELECT PathDocuExpeGen FROM Expedientes.Configuracion LIMIT 1;
END //
DELIMITER ;
