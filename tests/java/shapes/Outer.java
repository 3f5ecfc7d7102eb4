package shapes;

public class Outer {
    public class Inner {
    }

    public Runnable task = new Runnable() {
        public void run() {
        }
    };

    public Runnable lambda = () -> { };
}
