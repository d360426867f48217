namespace MessagePack
{
}
