using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace lanbeTor.Tests
{
    /// <summary>
    /// El programa alojado en el proceso de las pruebas, contra los sustitutos que arranca test.sh.
    /// </summary>
    public class Programa : WebApplicationFactory<Program>
    {
        public static readonly string Raiz = BuscarRaiz();
        public static readonly string Registro = Path.Combine(Raiz, ".run", "registro");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("Impresion:origenInformes", Path.Combine(Raiz, "lanbeTor", "Informes") + "/");
        }

        private static string BuscarRaiz([CallerFilePath] string fichero = "") => Path.GetDirectoryName(Path.GetDirectoryName(fichero));

        public async Task<(HttpStatusCode Estado, string Texto)> Get(string url)
        {
            HttpResponseMessage r = await CreateClient().GetAsync(url);
            return (r.StatusCode, await r.Content.ReadAsStringAsync());
        }

        public async Task<(HttpStatusCode Estado, string Texto)> Post(string url, object cuerpo)
        {
            var contenido = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json");
            HttpResponseMessage r = await CreateClient().PostAsync(url, contenido);
            return (r.StatusCode, await r.Content.ReadAsStringAsync());
        }

        /// <summary>Lee la respuesta 200 de una llamada como T.</summary>
        public static T Ok<T>((HttpStatusCode Estado, string Texto) r)
        {
            Assert.True(r.Estado == HttpStatusCode.OK, r.Estado + ": " + r.Texto);
            return JsonConvert.DeserializeObject<T>(r.Texto);
        }

        /// <summary>
        /// Ejecuta texto SQL en la base a través del sustituto de SQL Server: prepara datos que ninguna
        /// acción escribe (la configuración).
        /// </summary>
        public void Sql(string texto)
        {
            using var conexion = new System.Data.SqlClient.SqlConnection(Services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultConnection"));
            conexion.Open();
            new System.Data.SqlClient.SqlCommand(texto, conexion).ExecuteNonQuery();
        }

        /// <summary>Los registros que el sustituto de servicios guardó en carpeta (mail, whatsapp, push).</summary>
        public static List<JObject> Registros(string carpeta)
        {
            string dir = Path.Combine(Registro, carpeta);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*.json").OrderBy(f => f).Select(f => JObject.Parse(File.ReadAllText(f))).ToList()
                : new List<JObject>();
        }
    }

    [CollectionDefinition("programa")]
    public class ColeccionPrograma : ICollectionFixture<Programa> { }
}
