/*
 * Thrown when an operation meets a state that forbids it.
 */
namespace com.beltelor {
  public class IllegalStateException : System.Exception {
    public IllegalStateException(string message) : base(message) {}
  }
}
