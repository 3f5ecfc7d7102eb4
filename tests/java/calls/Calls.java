package calls;

public class Calls {
    public void take(int value) {
    }

    public void take(String value) {
    }

    public void small(short value) {
    }

    public void boxed(Integer value) {
    }

    public void any(Object value) {
    }

    public void log(String format, Object... args) {
    }

    public void all(Object... values) {
    }
}
