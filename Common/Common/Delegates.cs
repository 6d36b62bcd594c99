namespace Common {

    public delegate void SenderlessEventHandler();

    public delegate void SenderEventHandler(object sender);

}
