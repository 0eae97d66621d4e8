namespace Vector.CANalyzer.TypeLibGenerator
{
}
