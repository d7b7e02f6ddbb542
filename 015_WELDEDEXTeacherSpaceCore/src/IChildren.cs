using System.Collections.Generic;

public interface IChildren<T>
{
    List<T> children { get; set; }
}
