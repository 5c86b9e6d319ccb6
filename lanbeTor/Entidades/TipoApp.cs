/*
 * TipoApp keeps Plataformas as one string and ListaPlataformas, which starts empty, as Plataforma
 * objects; setting one does not change the other.
 */
using System.Collections.Generic;

namespace lanbeTor.Entidades
{
    public class TipoApp
    {

        public int IDTipoApp { get; set; }
        public string Descripcion { get; set; }
        public string Plataformas { get; set; }

        public List<Plataforma> ListaPlataformas { get; set; } = new List<Plataforma>();
    }
    public class Plataforma
    {
        public int IDPlataforma { get; set; }
        public string Valor { get; set; }
        public string Descripcion { get; set; }
    }
}
