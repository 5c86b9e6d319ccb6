/*
 * Nested data classes in which MensajeWebhook holds a list of entry, each entry holds a list of
 * Changes, and each Changes holds one value. A value holds a metadata object plus lists of
 * contact, messages and error, and each messages item holds a context, a texto and a boton. Every
 * nested object and list is initialized, so a freshly built instance can be walked down to its
 * leaf strings without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace lanbeTor.Entidades
{
    [Serializable]
    [DataContract]
    public class MensajeWebhook
    {
        public string obj { get; set; }

        public List<entry> entry { get; set; } = new List<Entidades.entry>();
    }
    [Serializable]
    [DataContract]
    public class Changes
    {
        public string field { get; set; }

        /// <summary>
        /// The class value and the property value share a name; C# reads it as the type in the
        /// declaration and as the property in member access.
        /// </summary>
        public value value { get; set; } = new value();
    }

    [Serializable]
    [DataContract]
    public class entry
    {
        public string id { get; set; }

        public List<Changes> changes { get; set; } = new List<Entidades.Changes>();
    }
    [Serializable]
    [DataContract]
    public class value
    {
        public string messaging_product { get; set; }

        public metadata metadata { get; set; } = new metadata();

        public List<contact> contacts { get; set; } = new List<Entidades.contact>();

        /// <summary>
        /// messages is both the list and its element type; each element carries its own context,
        /// text and button objects.
        /// </summary>
        public List<messages> messages { get; set; } = new List<messages>();

        public List<error> errors { get; set; } = new List<Entidades.error>();
    }

    [Serializable]
    [DataContract]
    public class metadata
    {
        public string display_phone_number { get; set; }

        public string phone_number_id { get; set; }
    }
    [Serializable]
    [DataContract]
    public class messages
    {
        public string from { get; set; }

        public string id { get; set; }

        public string timestamp { get; set; }

        public string type { get; set; }

        /// <summary>
        /// These three start as empty objects, so reading text.body on a new element gives null
        /// instead of throwing.
        /// </summary>
        public context context { get; set; } = new context();

        public texto text { get; set; } = new Entidades.texto();

        public boton button { get; set; } = new boton();
    }

    [Serializable]
    [DataContract]
    public class error
    {
        public string caption { get; set; }

        public string filename { get; set; }

        public string sha256 { get; set; }

        public string mime_type { get; set; }

        public string id { get; set; }
    }

    [Serializable]
    [DataContract]
    public class contact
    {
        public string wa_id { get; set; }

        public profile profile { get; set; } = new Entidades.profile();
    }

    [Serializable]
    [DataContract]
    public class profile
    {
        public string name { get; set; }
    }

    [Serializable]
    [DataContract]
    public class texto
    {
        public string body { get; set; }
    }

    [Serializable]
    [DataContract]
    public class boton
    {
        public string payload { get; set; }
        public string text { get; set; }
    }

    [Serializable]
    [DataContract]
    public class context
    {
        public string from { get; set; }
        public string id { get; set; }
    }
}
