package shapes;

public abstract class Shape implements Named {
    protected String label;
    public int[][] grid;

    public Shape(String label) {
        this.label = label;
    }

    public abstract double area();

    public String name() {
        return label;
    }
}
