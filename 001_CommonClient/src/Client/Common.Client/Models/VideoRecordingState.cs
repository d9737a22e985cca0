namespace Common.Client;

public enum VideoRecordingState {
    NotRecording,
    Paused,
    GoingToRecord,
    Recording
}
