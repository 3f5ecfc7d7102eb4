package tools;

public class Counter implements Comparable<Counter> {
    public long total;

    public Counter add(long amount, String reason) {
        return this;
    }

    public int compareTo(Counter other) {
        return 0;
    }
}
