using Assets.Code.Things;

// ReSharper disable once CheckNamespace
public class Fruit : Food
{

}
