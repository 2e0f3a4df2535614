/*
 * Stores a claim as a keyword type and value pair for Elasticsearch, and converts it back to a
 * System.Security.Claims.Claim. It compares against either form by Type and Value, using a
 * matching hash and a mixed-type equality operator.
 */
using System;
using Nest;
using System.Security.Claims;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticClaim : IEquatable<ElasticClaim>, IEquatable<Claim>
    {
        public ElasticClaim()
        {
        }

        public ElasticClaim(Claim claim)
        {
            if (claim == null)
                throw new ArgumentNullException(nameof(claim));

            Type = claim.Type;
            Value = claim.Value;
        }

        public ElasticClaim(string type, string value)
        {
            // The two-string constructor rejects both null and empty strings, while the Claim
            // constructor copies whatever the claim holds.
            if (string.IsNullOrEmpty(type))
                throw new ArgumentNullException(nameof(type));
            
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));

            Type = type;
            Value = value;
        }

        [Keyword]
        public string Type { get; set; }

        [Keyword]
        public string Value { get; set; }

        public Claim AsClaim()
        {
            return new Claim(Type, Value);
        }

        public bool Equals(ElasticClaim other)
        {
            return other != null
                   && other.Type.Equals(Type)
                   && other.Value.Equals(Value);
        }

        public bool Equals(Claim other)
        {
            return other != null
                   && other.Type.Equals(Type)
                   && other.Value.Equals(Value);
        }

        public override bool Equals(object obj)
        {
            // The object-typed overload falls back to reference equality, so it does not use the
            // Type and Value comparison of the typed overloads.
            return base.Equals(obj);
        }

        public override string ToString()
        {
            return Type + ": " + Value;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Value's hash is multiplied by 397 and XORed with Type's hash, with a null part
                // giving 0. The unchecked block lets the multiplication wrap instead of throwing
                // on overflow.
                return ((Value != null ? Value.GetHashCode() : 0) * 397) ^ (Type != null ? Type.GetHashCode() : 0);
            }
        }


        public static bool operator ==(ElasticClaim left, Claim right)
        {
            // With a null left side, the operator is true only when right is also null. Otherwise
            // it uses the Claim overload of Equals, which compares Type and Value ordinally.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(ElasticClaim left, Claim right)
        {
            return !(left == right);
        }
    }
}
