/*
 * Plain classes with lowercase, underscore property names and no contract attributes, shaped for
 * name-based JSON binding of returned message ids and statuses.
 */
using System.Collections.Generic;

namespace lanbeTor.Entidades
{
    public class MensajeWhatsapp
    {
        public string messaging_product { get; set; }
        public List<messageWhatsapp> messages { get; set; } = new List<messageWhatsapp>();
    }

    public class messageWhatsapp
    {
        public string id { get; set; }

        public string message_status { get; set; }
    }
}
