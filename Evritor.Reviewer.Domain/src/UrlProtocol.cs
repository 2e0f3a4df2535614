/*
 * The URL scheme to use: Http is 0 and Https is 1.
 */
namespace Evritor.Reviewer.Domain;

public enum UrlProtocol { Http, Https }
