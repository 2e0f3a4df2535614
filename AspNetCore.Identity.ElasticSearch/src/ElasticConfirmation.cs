/*
 * Holds a contact value with its confirmation state and keeps an encrypted copy for storage.
 * ForElastic picks which form Json.NET writes: plaintext Value when false, EncryptedValue when
 * true. Normalized is not serialized.
 */
using System;
using Evritor.Reviewer.Common;
using Nest;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;


namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticConfirmation
    {
        [JsonIgnore]
        public bool ForElastic;

        private string _value;

        public ElasticConfirmation()
        {
            ForElastic = false;
        }

        public ElasticConfirmation(string value)
        {
            Value = value;
        }

        [Date]
        public DateTimeOffset? ConfirmedOn { get; set; }

        [Boolean]
        public bool Confirmed { get; set; }

        [Boolean]
        public bool CanReceiveEmailReports { get; set; }

        [JsonIgnore]
        public string Normalized => Value.ToLowerInvariant();

        public virtual bool ShouldSerializeNormalized()
        {
            return false;
        }


        public string Value
        {
            get
            {
                // Decrypts lazily on the first read when only EncryptedValue was populated, for
                // example after deserializing a stored document, then caches the plaintext.
                if (string.IsNullOrEmpty(_value))
                    _value = Utils.Decrypt(EncryptedValue, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));

                return _value;
            }
            set
            {
                // Setting Value recomputes EncryptedValue at once, so both forms stay in step.
                _value = value;
                EncryptedValue = Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            }
        }

        public virtual bool ShouldSerializeValue()
        {
            return !ForElastic;
        }

        [Text]
        public string EncryptedValue { get; set; }

        public virtual bool ShouldSerializeEncryptedValue()
        {
            return ForElastic;
        }


    }
}
