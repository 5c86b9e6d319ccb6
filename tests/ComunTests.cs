/*
 * Integration tests for three Comun endpoints: an echo route, the database connection probe and
 * the generic stored-procedure runner. All of them share the Programa fixture of the "programa"
 * collection. Each failure case checked here expects HTTP 409 Conflict, with the error text in the
 * response body.
 */
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    /// <summary>
    /// Every class in the "programa" collection shares one Programa instance, and xUnit runs these
    /// classes one after another rather than in parallel.
    /// </summary>
    [Collection("programa")]
    public class ComunTests
    {
        private readonly Programa _p;
        public ComunTests(Programa p) { _p = p; }

        [Fact]
        public async Task LeerP_devuelve_el_id_y_la_ruta()
        {
            // The route echoes both the id segment and the full request path, so the path is part
            // of the expected text.
            var r = await _p.Get("/Comun/LeerP/7");
            Assert.Equal("See 7 /Comun/LeerP/7, it's really great.", r.Texto);
        }

        [Fact]
        public async Task PruebaConexion_responde_con_la_base_y_409_sin_ella()
        {
            // With the configured database, the probe's JSON field localCon must be 1.
            Assert.Equal(1, (int)Programa.Ok<JObject>(await _p.Get("/Comun/PruebaConexion"))["localCon"]);

            using var sinBase = _p.WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:DefaultConnection",
                "Server=127.0.0.1,1;Database=lanbeTor;User Id=sa;Password=x;Encrypt=false;Connect Timeout=2"));
            var r = await sinBase.CreateClient().GetAsync("/Comun/PruebaConexion");
            Assert.Equal(HttpStatusCode.Conflict, r.StatusCode);
            Assert.Contains("SQL Server", await r.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task EjecutarProcedimiento_escalar_cuenta_y_procedimiento_inexistente()
        {
            // An anonymous object with an empty ListaParametros is serialized as the request; with
            // escalar=true the response is the procedure's single value, here "expedientes".
            var raiz = new { NombreProcedimiento = "Expedientes.LeerPathDocuExpeGen", ListaParametros = new object[0] };
            Assert.Equal("expedientes", Programa.Ok<string>(await _p.Post("/Comun/EjecutarProcedimientoObj?escalar=true", raiz)));
            // The non-Obj route takes the same shape sent as a raw JSON string.
            Assert.Equal(1, Programa.Ok<int>(await _p.Post("/Comun/EjecutarProcedimiento?escalar=true",
                "{\"NombreProcedimiento\":\"Aplicacion.PruebaConexion\",\"ListaParametros\":[]}")));
            // Without escalar, the same procedure call yields -1 rather than the scalar.
            Assert.Equal(-1, Programa.Ok<int>(await _p.Post("/Comun/EjecutarProcedimientoObj", raiz)));

            var r = await _p.Post("/Comun/EjecutarProcedimientoObj", new { NombreProcedimiento = "RRHH.NoExiste" });
            Assert.Equal(HttpStatusCode.Conflict, r.Estado);
            Assert.Contains("Could not find stored procedure 'RRHH.NoExiste'", r.Texto);

            // Each parameter gives its .NET type name in TipoDato and its value as a string; the
            // procedure's own message comes back as a JSON string, so the expected text keeps the
            // quotes.
            r = await _p.Post("/Comun/EjecutarProcedimientoObj", new { NombreProcedimiento = "RRHH.CambiarPIN", ListaParametros = new[] {
                new { NombreParametro = "@idEmpleado", TipoDato = "System.Int32", Valor = (object)"-1" }, new { NombreParametro = "@pinAnterior", TipoDato = "System.String", Valor = (object)"0" } } });
            Assert.Equal(HttpStatusCode.Conflict, r.Estado);
            Assert.Equal("\"El PIN anterior no es correcto\"", r.Texto);
        }
    }
}
