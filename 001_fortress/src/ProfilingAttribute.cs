/*
 * Declares an empty attribute class that holds no data and adds no behaviour.
 */
using System;

public class ProfilingAttribute : Attribute {
}
