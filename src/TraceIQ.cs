namespace PELMEDEX.Interaction.Quality
{
	/// <summary>
	/// Trace Topic
	/// </summary>
    class TraceIQ : TopicTracer
	{
        /// <summary>
        /// The topic handle is obtained once, when the type is first used, and is shared by every
        /// instance.
        /// </summary>
        public static int hdl = I3Trace.initialize_topic("InteractionQuality");
		public override int handle { get { return hdl; } }
	}//end of TraceIQ

	/// <summary>
	/// Trace Topics.
    /// Create a TraceObject for each topic needed.
    /// </summary>
	static class TraceTopics
	{
		static TraceIQ _InteractionQuality;
        
        /// <summary>
        /// The static constructor makes one tracer and sets up host tracing before the first trace
        /// call.
        /// </summary>
        static TraceTopics()
        {
            _InteractionQuality = new TraceIQ();

            PELMEDEX.Cafe.Interface.CafeTracing.Init();
        }
		public static TraceIQ InteractionQuality { get { return _InteractionQuality; } }
		
	}
}
