/*
 * A struct event value carrying one TutorialTemplate.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
  public struct TutorialStartedEvent
  {
    public TutorialTemplate TutorialTemplate;
  }
}
