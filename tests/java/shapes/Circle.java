package shapes;

public final class Circle extends Shape {
    public static final double PI = 3.14;

    public Circle(double radius) {
        super("circle");
    }

    public double area() {
        return PI;
    }

    public void scale(int factor) {
    }

    public void scale(double factor) {
    }

    public void resize(short size) {
    }

    public static String join(String separator, Object... parts) {
        return separator;
    }
}
