/*
 * Integration tests for employees, the user accounts linked to them, departments, and recipient
 * lookups built on roles. Guardar posts one employee to ProcesarEmpleado, and a TipoTrans of
 * Borrado on the posted employee deletes it. NuevoUsuario creates a UsuarioDSW with a unique name
 * and password, and EmpleadoConUsuario creates an employee linked to that user, which CambiarPIN
 * and the credential mails rely on. Names, mails and role numbers carry random parts so records
 * from other tests in the shared database fall outside each filter.
 */
using dsCore.Tipos;
using lanbeTor.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    [Collection("programa")]
    public class EmpleadosTests
    {
        private readonly Programa _p;
        public EmpleadosTests(Programa p) { _p = p; }

        /// <summary>
        /// First ten hex characters of a new Guid.
        /// </summary>
        private static string Unico() => Guid.NewGuid().ToString("N").Substring(0, 10);

        private async Task<Empleado> Guardar(Empleado e) => Programa.Ok<Empleado>(await _p.Post("/Empleados/ProcesarEmpleado", e));

        private async Task<UsuarioDSW> NuevoUsuario(string pin) =>
            Programa.Ok<UsuarioDSW>(await _p.Post("/Usuario/GuardarUsuario", new UsuarioDSW { NombreUsuario = "u" + Unico(), Password = "pw" + Unico(), PIN = pin, EstaActivo = true }));

        private async Task<Empleado> EmpleadoConUsuario(UsuarioDSW u)
        {
            Empleado e = await Guardar(new Empleado { Nombre = "Ana", Apellido1 = "Ruiz", Email = Unico() + "@lanbetor.local" });
            // The link is made with a GET that returns the updated employee.
            return Programa.Ok<Empleado>(await _p.Get($"/Empleados/CambiarIdUsuarioXIdEmp?idEmpleado={e.IDEmpleado}&idUsuario={u.IdUsuario}"));
        }

        [Fact]
        public async Task Empleados_se_crean_en_lista_se_editan_se_leen_y_se_borran()
        {
            string n = Unico();
            // The list route saves the employees and returns them in posting order, with
            // increasing ids. A null Supervisor reads back as 0, and the hire time, the image
            // bytes and IRPF come back unchanged.
            var lista = Programa.Ok<List<Empleado>>(await _p.Post("/Empleados/ProcesarEmpleadoList", new[] {
                new Empleado { Nombre = "A" + n, Roles = "1,3", Supervisor = null, Localizar = true, TipoSalario = "Mensual",
                    FechaContratacion = new DateTime(2024, 1, 15, 8, 30, 0), Imagen = new byte[] { 1, 2, 3 }, IRPF = 12 },
                new Empleado { Nombre = "B" + n, Supervisor = 7 } }));
            Assert.Equal(new[] { "A" + n, "B" + n }, lista.Select(e => e.Nombre));
            Empleado a = lista[0], b = lista[1];
            Assert.True(a.IDEmpleado > 0 && b.IDEmpleado > a.IDEmpleado);
            Assert.Equal(("1,3", 0, true, "Mensual", new DateTime(2024, 1, 15, 8, 30, 0), 12), (a.Roles, a.Supervisor, a.Localizar, a.TipoSalario, a.FechaContratacion.Value, a.IRPF));
            Assert.Equal(new byte[] { 1, 2, 3 }, a.Imagen);
            Assert.Equal(7, b.Supervisor);

            a.Apellido1 = "Editado"; a.Localizar = false;
            Empleado editado = await Guardar(a);
            Assert.Equal((a.IDEmpleado, "Editado", false), (editado.IDEmpleado, editado.Apellido1, editado.Localizar));
            Assert.Equal("Editado", Programa.Ok<Empleado>(await _p.Get("/Empleados/LeerEmpleadoXId?idEmpleado=" + a.IDEmpleado)).Apellido1);
            var todos = Programa.Ok<List<Empleado>>(await _p.Get("/Empleados/LeerEmpleados"));
            // Only the two employees ending in this test's suffix are counted among all employees.
            Assert.Equal(2, todos.Count(e => e.Nombre.EndsWith(n)));

            // BorrarEmpleado returns the employee it deleted; reading that id afterwards gives an
            // employee with IDEmpleado 0.
            Assert.Equal("B" + n, Programa.Ok<Empleado>(await _p.Get("/Empleados/BorrarEmpleado?idEmpleado=" + b.IDEmpleado)).Nombre);
            Assert.Equal(0, Programa.Ok<Empleado>(await _p.Get("/Empleados/LeerEmpleadoXId?idEmpleado=" + b.IDEmpleado)).IDEmpleado);
        }

        [Fact]
        public async Task Guardar_con_TipoTrans_Borrado_borra_el_empleado()
        {
            string n = Unico();
            Empleado a = await Guardar(new Empleado { Nombre = "A" + n }), b = await Guardar(new Empleado { Nombre = "B" + n }),
                c = await Guardar(new Empleado { Nombre = "C" + n });
            // Posting just the id with Borrado deletes the employee and returns one with
            // IDEmpleado 0.
            Assert.Equal(0, (await Guardar(new Empleado { IDEmpleado = a.IDEmpleado, TipoTrans = TTipoTransaccion.Borrado })).IDEmpleado);
            Assert.Equal(0, Programa.Ok<Empleado>(await _p.Get("/Empleados/LeerEmpleadoXId?idEmpleado=" + a.IDEmpleado)).IDEmpleado);

            b.Nombre = "E" + n;
            // A single list mixes an insert (D), an update (b renamed to E) and a delete (c). The
            // response and the stored employees with this suffix are D and E only; the deleted C
            // is absent, and A was deleted above.
            var lista = Programa.Ok<List<Empleado>>(await _p.Post("/Empleados/ProcesarEmpleadoList", new[] {
                new Empleado { Nombre = "D" + n }, b, new Empleado { IDEmpleado = c.IDEmpleado, TipoTrans = TTipoTransaccion.Borrado } }));
            Assert.Equal(new[] { "D" + n, "E" + n }, lista.Select(e => e.Nombre));
            Assert.Equal(new[] { "D" + n, "E" + n }, Programa.Ok<List<Empleado>>(await _p.Get("/Empleados/LeerEmpleados")).Select(e => e.Nombre).Where(x => x.EndsWith(n)).OrderBy(x => x));
        }

        [Fact]
        public async Task Departamentos_externos_se_guardan_con_el_empleado_por_su_TipoTrans()
        {
            // External departments are saved together with the employee, each according to its own
            // TipoTrans; on reading back, each row has the employee's id, and Notificacion left
            // unset reads false.
            Empleado e = await Guardar(new Empleado { Nombre = "Eva", DepartamentosExternos = new List<DepartamentoExterno> {
                new DepartamentoExterno { IdDepartamento = 4, Notificacion = true, TipoTrans = TTipoTransaccion.Insercion },
                new DepartamentoExterno { IdDepartamento = 5, TipoTrans = TTipoTransaccion.Insercion } } });
            e = Programa.Ok<Empleado>(await _p.Get("/Empleados/LeerEmpleadoXId?idEmpleado=" + e.IDEmpleado));
            Assert.Equal(new[] { (4, e.IDEmpleado, true), (5, e.IDEmpleado, false) }, e.DepartamentosExternos.Select(d => (d.IdDepartamento, d.IdEmpleado, d.Notificacion)));

            // The first row marked Borrado is removed; the second keeps the TipoTrans it was read
            // with, and its Verificacion change is still stored.
            e.DepartamentosExternos[0].TipoTrans = TTipoTransaccion.Borrado;
            e.DepartamentosExternos[1].Verificacion = true;
            await Guardar(e);
            var quedan = Programa.Ok<Empleado>(await _p.Get("/Empleados/LeerEmpleadoXId?idEmpleado=" + e.IDEmpleado)).DepartamentosExternos;
            // `is var d` names the single remaining row so its fields can form the tuple inline.
            Assert.Equal((5, true), quedan.Single() is var d ? (d.IdDepartamento, d.Verificacion) : default);
        }

        [Fact]
        public async Task Acceso_enlaza_usuario_cambia_PIN_y_manda_credenciales()
        {
            UsuarioDSW u = await NuevoUsuario("1234");
            Empleado e = await EmpleadoConUsuario(u);
            Assert.Equal(u.IdUsuario, e.IdUsuario);
            // The Get result is compared directly with a (status, text) pair.
            Assert.Equal((HttpStatusCode.OK, "PIN cambiado"), await _p.Get($"/Empleados/CambiarPIN?idEmpleado={e.IDEmpleado}&pinAnterior=1234&pinNuevo=5678"));
            Assert.Equal((HttpStatusCode.OK, "OK"), await _p.Get("/Empleados/RecargarPswdConfigGreetings"));

            // The credentials mail shows the user name, the password and the PIN as changed above,
            // 5678; the expected text includes a space before the colon after the name.
            Programa.Ok<Empleado>(await _p.Post("/Comun/EnviarEmailCredenciales", e));
            var mail = Programa.Registros("mail").Single(m => (string)m["to"][0] == e.Email);
            Assert.Equal("Credenciales de acceso RRHHH", (string)mail["subject"]);
            Assert.Contains($"Hola Ana Ruiz :</p><p>Usuario: {u.NombreUsuario}<br>Contraseña: {u.Password}<br>PIN: 5678", (string)mail["body"]);
        }

        [Fact]
        public async Task CambiarPIN_exige_el_PIN_anterior_y_un_usuario()
        {
            Empleado e = await EmpleadoConUsuario(await NuevoUsuario("1111"));
            // A wrong old PIN gives 409 with "El PIN anterior no es correcto"; the correct old PIN
            // then succeeds.
            var r = await _p.Get($"/Empleados/CambiarPIN?idEmpleado={e.IDEmpleado}&pinAnterior=9999&pinNuevo=2222");
            Assert.Equal((HttpStatusCode.Conflict, "El PIN anterior no es correcto"), r);
            Assert.Equal(HttpStatusCode.OK, (await _p.Get($"/Empleados/CambiarPIN?idEmpleado={e.IDEmpleado}&pinAnterior=1111&pinNuevo=3333")).Estado);

            // When the user has no PIN, pinAnterior can be left out, and the new PIN is stored on
            // the user as "4444".
            Empleado sinPin = await EmpleadoConUsuario(await NuevoUsuario(null));
            Assert.Equal(HttpStatusCode.OK, (await _p.Get($"/Empleados/CambiarPIN?idEmpleado={sinPin.IDEmpleado}&pinNuevo=4444")).Estado);
            Assert.Equal("4444", Programa.Ok<List<UsuarioDSW>>(await _p.Get("/Usuario/LeerUsuarios")).Single(x => x.IdUsuario == sinPin.IdUsuario).PIN);

            // An employee with no linked user cannot change a PIN and gets 409.
            Empleado sinUsuario = await Guardar(new Empleado { Nombre = "Sin usuario" });
            Assert.Equal(HttpStatusCode.Conflict, (await _p.Get($"/Empleados/CambiarPIN?idEmpleado={sinUsuario.IDEmpleado}&pinNuevo=1")).Estado);
        }

        [Fact]
        public async Task EnviarEmailCredencialesList_manda_solo_a_quien_tiene_usuario_y_correo()
        {
            UsuarioDSW u1 = await NuevoUsuario(null), u2 = await NuevoUsuario("7777");
            Empleado e1 = await EmpleadoConUsuario(u1), e2 = await EmpleadoConUsuario(u2);
            Empleado sinUsuario = new Empleado { Nombre = "X", Email = Unico() + "@lanbetor.local" };
            Empleado sinCorreo = new Empleado { Nombre = "Y", IdUsuario = u1.IdUsuario };
            // Four employees are posted, but only e1 and e2 have both a user and an email.
            // sinUsuario must get no mail, and sinCorreo has no address to send to.
            Programa.Ok<List<Empleado>>(await _p.Post("/Comun/EnviarEmailCredencialesList", new[] { e1, sinUsuario, e2, sinCorreo }));

            var mails = Programa.Registros("mail");
            Assert.DoesNotContain(mails, m => (string)m["to"][0] == sinUsuario.Email);
            string c1 = (string)mails.Single(m => (string)m["to"][0] == e1.Email)["body"], c2 = (string)mails.Single(m => (string)m["to"][0] == e2.Email)["body"];
            // u1 was created without a PIN, so its mail ends after the password with no PIN line.
            Assert.Contains($"Usuario: {u1.NombreUsuario}<br>Contraseña: {u1.Password}<br></p>", c1);
            Assert.Contains($"Usuario: {u2.NombreUsuario}<br>Contraseña: {u2.Password}<br>PIN: 7777", c2);
        }

        [Fact]
        public async Task Usuarios_se_crean_editan_y_eliminan_soltando_a_su_empleado()
        {
            UsuarioDSW u = await NuevoUsuario("1234"), otro = await NuevoUsuario(null);
            // The server assigns a non-empty Guid as IdUsuario.
            Assert.NotEqual(Guid.Empty, u.IdUsuario);
            Empleado e = await EmpleadoConUsuario(u);
            u.NombreUsuario += "b"; u.EstaActivo = false; u.PIN = null;
            // Saving with a null PIN returns the user with an empty-string PIN; the new name and
            // the inactive flag are kept.
            Assert.Equal((u.IdUsuario, u.NombreUsuario, false, ""), Programa.Ok<UsuarioDSW>(await _p.Post("/Usuario/GuardarUsuario", u)) is var g ? (g.IdUsuario, g.NombreUsuario, g.EstaActivo, g.PIN) : default);
            var todos = Programa.Ok<List<UsuarioDSW>>(await _p.Get("/Usuario/LeerUsuarios"));
            Assert.Equal(u.NombreUsuario, todos.Single(x => x.IdUsuario == u.IdUsuario).NombreUsuario);
            Assert.Contains(todos, x => x.IdUsuario == otro.IdUsuario);

            // A second user with an existing NombreUsuario is rejected with 409.
            var repetido = await _p.Post("/Usuario/GuardarUsuario", new UsuarioDSW { NombreUsuario = otro.NombreUsuario, Password = "x" });
            Assert.Equal(HttpStatusCode.Conflict, repetido.Estado);

            // Deleting u returns true, removes it from the user list and sets the linked
            // employee's IdUsuario back to null; the B2B lookup for that employee then gives
            // IdUsuario 0.
            Assert.True(Programa.Ok<bool>(await _p.Get($"/Usuario/EliminarUsuario?id={u.IdUsuario}&idUsuario={otro.IdUsuario}")));
            Assert.DoesNotContain(Programa.Ok<List<UsuarioDSW>>(await _p.Get("/Usuario/LeerUsuarios")), x => x.IdUsuario == u.IdUsuario);
            Assert.Null(Programa.Ok<Empleado>(await _p.Get("/Empleados/LeerEmpleadoXId?idEmpleado=" + e.IDEmpleado)).IdUsuario);
            Assert.Equal(0, Programa.Ok<UserDataB2B>(await _p.Get("/Inicio/LeerUsuarioB2BPorIdEmpleado?idEmpleado=" + e.IDEmpleado)).IdUsuario);
        }

        [Fact]
        public async Task Receptores_dan_los_departamentos_de_los_roles_del_usuario()
        {
            // A random role number, so only the departments created here carry it: d1 lists roles
            // 3 and rol, and d2 lists rol+1.
            int rol = new Random().Next(100000, 900000);
            string n = Unico();
            Departamento d1 = Programa.Ok<Departamento>(await _p.Post("/Departamentos/ProcesarDepartamento", new Departamento { Descripcion = "D1" + n, Roles = $"3,{rol}", Activo = true }));
            Departamento d2 = Programa.Ok<Departamento>(await _p.Post("/Departamentos/ProcesarDepartamento", new Departamento { Descripcion = "D2" + n, Roles = $"{rol + 1}", Activo = true }));
            UsuarioDSW u = await NuevoUsuario(null);
            Empleado e = await EmpleadoConUsuario(u);

            // With the single role rol, the lookup gives only d1, together with the linked
            // employee and user, NombreCompleto "Ana Ruiz " and IDCanalDepar 0.
            var uno = Programa.Ok<List<CanalDepar>>(await _p.Get($"/Usuario/LeerRelProcsUsuario?idUsuario={u.IdUsuario}&idRol={rol}"));
            Assert.Equal((d1.IDDepartamento, "D1" + n, e.IDEmpleado, u.IdUsuario, "Ana Ruiz ", 0), uno.Single() is var c ? (c.IdDepartamento, c.Departamento, c.IdEmpleado, c.IdUsuario, c.NombreCompleto, c.IDCanalDepar) : default);
            // The N variant takes a comma list of roles and returns d1 and d2.
            var varios = Programa.Ok<List<CanalDepar>>(await _p.Get($"/Usuario/LeerRelProcsUsuarioN?idUsuario={u.IdUsuario}&roles={rol},{rol + 1}"));
            Assert.Equal(new[] { d1.IDDepartamento, d2.IDDepartamento }, varios.Select(x => x.IdDepartamento).OrderBy(x => x));
            // The role value rol with a "1" appended matches neither department, so roles are
            // compared as whole values rather than as text prefixes.
            Assert.Empty(Programa.Ok<List<CanalDepar>>(await _p.Get($"/Usuario/LeerRelProcsUsuarioN?idUsuario={u.IdUsuario}&roles={rol}1")));
            // A process name made unique by the suffix has no recipients, so the list is empty.
            Assert.Empty(Programa.Ok<List<NotiRecProc>>(await _p.Get($"/Usuario/LeerRelProcsUsuarioProceso?proceso=P{n}&idUsuario={u.IdUsuario}&idDepartamento={d1.IDDepartamento}")));
        }
    }
}
