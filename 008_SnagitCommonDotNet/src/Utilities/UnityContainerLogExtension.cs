using Unity.Builder;
using Unity.Strategies;
using Unity.Extension;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// Unity extension that logs every object build at the creation stage.
    /// </summary>
    public class UnityContainerLogExtension : UnityContainerExtension
    {
        public interface ILogger
        {
            void Log(string v);
        }

        public class VisualStudioOutputLogger : ILogger
        {
            /// <summary>
            /// Discards every message.
            /// </summary>
            public void Log(string v)
            {
            }
        }

        readonly ILogger _logger;
        public UnityContainerLogExtension(ILogger logger)
        {
            _logger = logger;
        }

        protected override void Initialize()
        {
            var loggingStrategy = new LoggingStrategy(_logger);
            // At the Creation stage, PreBuildUp runs for each object Unity builds, including
            // dependencies built as part of another resolve.
            Context.Strategies.Add(loggingStrategy, UnityBuildStage.Creation);
        }

        class LoggingStrategy : BuilderStrategy
        {
            readonly ILogger _logger;

            public LoggingStrategy(ILogger logger)
            {
                _logger = logger;
            }

            public override void PreBuildUp(ref BuilderContext context)
            {
                // Type is the type after mapping, and RegistrationType is the type that was
                // requested. Resolving an interface mapped to a class logs the class "for" the
                // interface. _logger must not be null.
                _logger.Log($"Resolving {context.Type} for {context.RegistrationType}");
            }
        }
    }
}
