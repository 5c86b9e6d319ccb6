-- Empleados, acceso (usuario, PIN, credenciales), usuarios y receptores de notificaciones.
SET NAMES utf8mb4;
DELIMITER //
CREATE OR REPLACE PROCEDURE RRHH.LeerEmpleados()
BEGIN
  SELECT * FROM RRHH.Empleado;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerEmpleadoXId(p_idEmpleado INT)
BEGIN
  SELECT * FROM RRHH.Empleado WHERE IDEmpleado = p_idEmpleado;
  SELECT * FROM RRHH.DepartamentoExterno WHERE IdEmpleado = p_idEmpleado ORDER BY IDDepartamentoExterno;
END //

CREATE OR REPLACE PROCEDURE RRHH.CambiarIdUsuarioXIdEmp(p_idEmpleado INT, p_idUsuario VARCHAR(50))
BEGIN
  UPDATE RRHH.Empleado SET IdUsuario = NULLIF(p_idUsuario, '') WHERE IDEmpleado = p_idEmpleado;
  SELECT * FROM RRHH.Empleado WHERE IDEmpleado = p_idEmpleado;
END //

-- El PIN es el del usuario del empleado; el anterior debe coincidir (ninguno = ninguno).
CREATE OR REPLACE PROCEDURE RRHH.CambiarPIN(p_idEmpleado INT, p_pinAnterior VARCHAR(20), p_pinNuevo VARCHAR(20))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM RRHH.Empleado e JOIN Aplicacion.Usuario u ON u.IdUsuario = e.IdUsuario
                 WHERE e.IDEmpleado = p_idEmpleado AND u.PIN <=> p_pinAnterior) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'El PIN anterior no es correcto';
  END IF;
  UPDATE Aplicacion.Usuario u JOIN RRHH.Empleado e ON u.IdUsuario = e.IdUsuario
  SET u.PIN = p_pinNuevo WHERE e.IDEmpleado = p_idEmpleado;
  SELECT 'PIN cambiado';
END //

-- Nada en el código dice qué recarga: aquí sólo lo confirma.
CREATE OR REPLACE PROCEDURE RRHH.RecargarPswdConfigGreetings()
BEGIN
  SELECT 'OK';
END //

-- Cada <Empleado>: TipoTrans Borrado lo borra; si no, IDEmpleado > 0 guarda esa fila o da una nueva, y
-- se guardan sus <DepartamentoExterno> (Borrado lo quita; IDDepartamentoExterno > 0 lo cambia, si no lo
-- añade). Devuelve las filas guardadas y sus departamentos externos.
CREATE OR REPLACE PROCEDURE RRHH.EmpleadoList_Procesar(p_EmpleadoListXML LONGTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT;
  DECLARE x LONGTEXT DEFAULT p_EmpleadoListXML;
  DECLARE v_id INT;
  DECLARE d VARCHAR(100);
  DECLARE v_ids TEXT DEFAULT '';
  WHILE i <= Aplicacion.ValorXml(x, 'count(//Empleado)') DO
    SET v_id = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IDEmpleado'));
    IF Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/TipoTrans')) = 'Borrado' THEN
      DELETE FROM RRHH.Empleado WHERE IDEmpleado = v_id;
    ELSE
      REPLACE INTO RRHH.Empleado SET IDEmpleado = IF(v_id > 0, v_id, NULL),
        IdUsuario = NULLIF(Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IdUsuario')), ''),
        IdDepartamento = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IdDepartamento')),
        IdCentro = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IdCentro')),
        IdEquipo = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IdEquipo')),
        Nombre = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Nombre')),
        Apellido1 = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Apellido1')),
        Apellido2 = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Apellido2')),
        Email = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Email')),
        Telefono = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Telefono')),
        Roles = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Roles')),
        Imagen = FROM_BASE64(NULLIF(Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Imagen')), '')),
        Puesto = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Puesto')),
        Estado = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Estado')),
        TipoEmpleo = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/TipoEmpleo')),
        FechaContratacion = NULLIF(Aplicacion.FechaXml(x, CONCAT('//Empleado[', i, ']/FechaContratacion')), ''),
        FechaFinalizacion = NULLIF(Aplicacion.FechaXml(x, CONCAT('//Empleado[', i, ']/FechaFinalizacion')), ''),
        Supervisor = IFNULL(NULLIF(Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Supervisor')), ''), 0),
        DireccionPostal = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/DireccionPostal')),
        CodigoPostal = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/CodigoPostal')),
        Ciudad = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Ciudad')),
        EmailPersonal = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/EmailPersonal')),
        MovilPersonal = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/MovilPersonal')),
        NIF = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/NIF')),
        NSeguridadSocial = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/NSeguridadSocial')),
        SituacionIRPF = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/SituacionIRPF')),
        EstadoCivil = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/EstadoCivil')),
        TipoSeleccion = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/TipoSalario')),
        ConvenioColectivo = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/ConvenioColectivo')),
        IRPF = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IRPF')),
        TitularCuenta = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/TitularCuenta')),
        IBAN = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/IBAN')),
        BIC = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/BIC')),
        NombreBanco = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/NombreBanco')),
        Localizar = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/Localizar')) = 'true',
        VerRemitente = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/VerRemitente')) = 'true',
        LoginGlobal = Aplicacion.ValorXml(x, CONCAT('//Empleado[', i, ']/LoginGlobal')) = 'true';
      SET v_id = IF(v_id > 0, v_id, LAST_INSERT_ID()), v_ids = CONCAT(v_ids, v_id, ','), n = 1;
      WHILE n <= Aplicacion.ValorXml(x, CONCAT('count(//Empleado[', i, ']/DepartamentosExternos/DepartamentoExterno)')) DO
        SET d = CONCAT('//Empleado[', i, ']/DepartamentosExternos/DepartamentoExterno[', n, ']/'), n = n + 1;
        IF Aplicacion.ValorXml(x, CONCAT(d, 'TipoTrans')) = 'Borrado' THEN
          DELETE FROM RRHH.DepartamentoExterno WHERE IDDepartamentoExterno = Aplicacion.ValorXml(x, CONCAT(d, 'IDDepartamentoExterno'));
        ELSE
          REPLACE INTO RRHH.DepartamentoExterno SET IDDepartamentoExterno = NULLIF(Aplicacion.ValorXml(x, CONCAT(d, 'IDDepartamentoExterno')), 0),
            IdDepartamento = Aplicacion.ValorXml(x, CONCAT(d, 'IdDepartamento')), IdEmpleado = v_id,
            Notificacion = Aplicacion.ValorXml(x, CONCAT(d, 'Notificacion')) = 'true',
            Verificacion = Aplicacion.ValorXml(x, CONCAT(d, 'Verificacion')) = 'true';
        END IF;
      END WHILE;
    END IF;
    SET i = i + 1;
  END WHILE;
  SELECT * FROM RRHH.Empleado WHERE FIND_IN_SET(IDEmpleado, v_ids) ORDER BY FIND_IN_SET(IDEmpleado, v_ids);
  SELECT * FROM RRHH.DepartamentoExterno WHERE FIND_IN_SET(IdEmpleado, v_ids) ORDER BY IDDepartamentoExterno;
END //

-- Uno solo: el mismo proceso (//Empleado vale para <Empleado> y <ArrayOfEmpleado>).
CREATE OR REPLACE PROCEDURE RRHH.Empleado_Procesar(p_EmpleadoXML LONGTEXT)
BEGIN
  CALL RRHH.EmpleadoList_Procesar(p_EmpleadoXML);
END //

CREATE OR REPLACE PROCEDURE RRHH.BorrarEmpleado(p_idEmpleado INT)
BEGIN
  SELECT * FROM RRHH.Empleado WHERE IDEmpleado = p_idEmpleado;
  DELETE FROM RRHH.Empleado WHERE IDEmpleado = p_idEmpleado;
END //

-- Cuenta de correo y plantilla de credenciales, luego usuario, contraseña y PIN.
CREATE OR REPLACE PROCEDURE RRHH.LeerEnviarEmailCredenciales(p_idUsuario VARCHAR(50))
BEGIN
  SELECT c.*, f.EmailCredencial FROM RRHH.Cuenta c JOIN RRHH.Configuracion f WHERE c.Defecto = 1;
  SELECT NombreUsuario, Password, PIN FROM Aplicacion.Usuario WHERE IdUsuario = p_idUsuario;
END //

CREATE OR REPLACE PROCEDURE RRHH.LeerEnviarEmailCredencialesList(p_EmpleadoListXML LONGTEXT)
BEGIN
  SELECT c.*, f.EmailCredencial FROM RRHH.Cuenta c JOIN RRHH.Configuracion f WHERE c.Defecto = 1;
  SELECT IdUsuario, NombreUsuario, Password, PIN FROM Aplicacion.Usuario
  WHERE FIND_IN_SET(IdUsuario, REPLACE(Aplicacion.ValorXml(p_EmpleadoListXML, '/ArrayOfEmpleado/Empleado/IdUsuario'), ' ', ','));
END //

-- La aplicación siempre pide todos (Guid vacío).
CREATE OR REPLACE PROCEDURE Aplicacion.Usuarios_Leer(p_idUsuario CHAR(36))
BEGIN
  SELECT * FROM Aplicacion.Usuario;
END //

-- IdUsuario vacío (Guid.Empty) da un usuario nuevo; si no, lo modifica.
CREATE OR REPLACE PROCEDURE Aplicacion.Usuario_ProcesarRRHH(p_UsuarioXML LONGTEXT)
BEGIN
  DECLARE v CHAR(36) DEFAULT Aplicacion.ValorXml(p_UsuarioXML, '/UsuarioDSW/IdUsuario');
  DECLARE n VARCHAR(200) DEFAULT Aplicacion.ValorXml(p_UsuarioXML, '/UsuarioDSW/NombreUsuario');
  DECLARE c VARCHAR(200) DEFAULT NULLIF(Aplicacion.ValorXml(p_UsuarioXML, '/UsuarioDSW/Password'), '');
  DECLARE p VARCHAR(20) DEFAULT NULLIF(Aplicacion.ValorXml(p_UsuarioXML, '/UsuarioDSW/PIN'), '');
  DECLARE a BOOL DEFAULT Aplicacion.ValorXml(p_UsuarioXML, '/UsuarioDSW/EstaActivo') = 'true';
  IF v = '00000000-0000-0000-0000-000000000000' THEN
    SET v = UUID();
    INSERT INTO Aplicacion.Usuario VALUES (v, n, c, p, a);
  ELSE
    UPDATE Aplicacion.Usuario SET NombreUsuario = n, Password = c, PIN = p, EstaActivo = a WHERE IdUsuario = v;
  END IF;
  SELECT * FROM Aplicacion.Usuario WHERE IdUsuario = v;
END //

-- p_admin (quien borra) no se usa. El empleado del usuario queda sin usuario.
CREATE OR REPLACE PROCEDURE Aplicacion.Usuario_Eliminar(p_idUsuario CHAR(36), p_admin CHAR(36))
BEGIN
  UPDATE RRHH.Empleado SET IdUsuario = NULL WHERE IdUsuario = p_idUsuario;
  DELETE FROM Aplicacion.Usuario WHERE IdUsuario = p_idUsuario;
END //

-- Departamentos de alguno de los roles (CSV) con los receptores que el usuario tiene en cada uno.
CREATE OR REPLACE PROCEDURE Aplicacion.Usuarios_LeerRelProcsUsuarioN(p_idUsuario CHAR(36), p_roles VARCHAR(500))
BEGIN
  SELECT c.IDCanalDepar, d.Descripcion AS Departamento, d.IDDepartamento, e.IDEmpleado AS IdEmpleado,
    c.IdsReceptores, p_idUsuario AS IdUsuario, CONCAT_WS(' ', e.Nombre, e.Apellido1, e.Apellido2) AS NombreCompleto
  FROM RRHH.Departamento d
  LEFT JOIN Aplicacion.CanalDepar c ON c.IdDepartamento = d.IDDepartamento AND c.IdUsuario = p_idUsuario
  LEFT JOIN RRHH.Empleado e ON e.IdUsuario = p_idUsuario
  WHERE d.Roles REGEXP CONCAT('(^|,)(', REPLACE(p_roles, ',', '|'), ')(,|$)');
END //

CREATE OR REPLACE PROCEDURE Aplicacion.Usuarios_LeerRelProcsUsuario(p_idUsuario CHAR(36), p_IdRol INT)
BEGIN
  CALL Aplicacion.Usuarios_LeerRelProcsUsuarioN(p_idUsuario, p_IdRol);
END //

-- Cada notificación del proceso, una fila por receptor del usuario y departamento (o una sin receptor).
CREATE OR REPLACE PROCEDURE WebB.Procesos_LeerReceptoresUsuProc(p_proceso VARCHAR(100), p_idUsuario CHAR(36), p_idDepartamento INT)
BEGIN
  SELECT n.IdReceProc, n.Notificacion, r.IdReceptor, CONCAT_WS(' ', e.Nombre, e.Apellido1, e.Apellido2) AS NombreReceptor
  FROM WebB.NotiRecProc n
  LEFT JOIN WebB.ReceptorProc r ON r.IdReceProc = n.IdReceProc AND r.IdUsuario = p_idUsuario AND r.IdDepartamento = p_idDepartamento
  LEFT JOIN RRHH.Empleado e ON e.IdUsuario = r.IdReceptor
  WHERE n.Proceso = p_proceso;
END //

CREATE OR REPLACE PROCEDURE WebC.UsuarioWeb_LeerXIdEmpleado(p_idEmpleado INT)
BEGIN
  SELECT IdUsuarioWeb, Usuario, Identi FROM WebC.UsuarioWeb WHERE IdEmpleado = p_idEmpleado;
END //
DELIMITER ;
