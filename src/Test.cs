/// <summary>
/// Empty class whose parameterless constructor does nothing.
/// </summary>
public class Test {
    public Test(){
        
       }
}
