/*
 * Exposes one shared instance each of SqlFormattingOptions, DefaultProvider, CommandContext,
 * ProviderConfiguration, FeatureFlags2 and co through static properties. The static constructor
 * creates them all before the class is first used, then copies FeatureFlags.d() into
 * Features.IsStrict once. Private setters stop callers replacing the objects, though their
 * contents stay changeable.
 */
namespace Devart.Common.Entity {
  internal class ProviderServices {
    private static SqlFormattingOptions m_configuration;
    private static DefaultProvider m_commandBuilder;
    private static CommandContext m_translator;
    private static ProviderConfiguration m_validator;
    private static FeatureFlags2 m_features;
    private static co m_serializer;

    private ProviderServices() { }

    static ProviderServices() {
      Configuration = new SqlFormattingOptions();
      CommandBuilder = new DefaultProvider();
      Translator = new CommandContext();
      Validator = new ProviderConfiguration();
      Features = new FeatureFlags2();
      Serializer = new co();

      // Must run after Features is assigned, or it would dereference a null field.
      Features.IsStrict = FeatureFlags.d();
    }

    public static SqlFormattingOptions Configuration {
      get { return m_configuration; }
      private set { m_configuration = value; }
    }

    public static DefaultProvider CommandBuilder {
      get { return m_commandBuilder; }
      private set { m_commandBuilder = value; }
    }

    public static CommandContext Translator {
      get { return m_translator; }
      private set { m_translator = value; }
    }

    public static ProviderConfiguration Validator {
      get { return m_validator; }
      private set { m_validator = value; }
    }

    public static FeatureFlags2 Features {
      get { return m_features; }
      private set { m_features = value; }
    }

    public static co Serializer {
      get { return m_serializer; }
      private set { m_serializer = value; }
    }
  }
}
