/*
 * Stand-in for the engine's WWWForm: fields collected in order and sent as an
 * application/x-www-form-urlencoded body.
 */
using System;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder _body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_body.Length > 0)
                _body.Append('&');
            _body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(_body.ToString()); } }
    }
}
