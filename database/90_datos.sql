-- Rows a fresh install needs. The controllers replace the #%...%# placeholders.
SET NAMES utf8mb4;

INSERT INTO RRHH.Configuracion (IDConfiguracion, Ausencias, Registro, Mensajeria, Geolocalizacion, MapsKey,
  MinHorasExtra, MinMarjenJornada, LongitudPIN, EnviarWhatsapp, TokenWhatsapp, IdTelWhatsapp, Html,
  EmailNAusencia, EmailNSolicitud, EmailSolicitud, EmailBorrado, EmailCredencial, EmailGenerico)
VALUES (1, 1, 1, 1, 1, '', 0, 0, 4, 0, '', '',
  '<h1>lanbeTor</h1><p>Bienvenido al portal de Recursos Humanos.</p>',
  '<p>Hola #%Empleado%#:</p><p>#%comen%##%tipo%#, del #%fechaIni%# al #%fechaFin%#.</p>',
  '<p>Hola #%Empleado%#:</p><p>#%Empleado2%# ha hecho una solicitud de #%Tipo%# el #%Fecha%#.</p>#%Dias%##%Comentario%#<p><a href="#%Enlace%#">Ver la solicitud</a></p>',
  '<p>Hola #%Empleado%#:</p><p>Tu solicitud de #%Tipo%# del #%Fecha%# ha #%Estado%#.</p>',
  '<p>Hola #%Empleado%#:</p><p>#%Empleado2%# ha cancelado su solicitud de #%Tipo%# del #%Fecha%#.</p>#%Dias%#',
  '<p>Hola #%Empleado%#:</p><p>Usuario: #%Usuario%#<br>Contraseña: #%Contrasena%#<br>#%PIN%#</p><p><a href="#%Enlace%#">Entrar</a></p>',
  '<div>#%Contenido%#</div>');

-- The mail stand-in on this machine: plain SMTP, no TLS.
INSERT INTO RRHH.Cuenta (NombreCuenta, Usuario, Clave, Tipo, ServCorreoEnt, PuertoCorreoEnt, ServCorreoSal,
  PuertoCorreoSal, TipoSegE, TipoSegS, Defecto)
VALUES ('RRHH', 'rrhh@lanbetor.local', '', 'SMTP', '127.0.0.1', NULL, '127.0.0.1', 2525, '', '', 1);

-- The controller turns every '/' into '-', so the folder is a name relative to the working directory.
INSERT INTO Expedientes.Configuracion VALUES ('expedientes');
