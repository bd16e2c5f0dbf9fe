/*
 * Outcomes of a login attempt: success, bad credentials, suspension, or retry.
 */
namespace BrivoFen.Core;

public enum LoginResult { Ok, BadCredentials, Suspended, Retry }
