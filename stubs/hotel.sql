-- Stand-in for the hotel's website, which is not part of this project: it registers users and
-- their login tickets, creates rooms and fills starting inventories.

INSERT INTO users (id, username, `rank`, credits, activity_points, motto, auth_ticket) VALUES
(1, 'alice', 7, 1000, 100, 'Hotel owner', 'ticket-alice'),
(2, 'bob', 1, 50, 0, 'Just a guest', 'ticket-bob'),
(3, 'carol', 5, 200, 10, 'Moderator', 'ticket-carol');

INSERT INTO rooms (id, caption, owner, model_name, users_max) VALUES
(1, 'Alice''s lobby', 'alice', 'model_a', 25);

INSERT INTO user_items (id, user_id, base_item, extra_data) VALUES
(1, 1, 1, '0'), (2, 1, 5, ''), (3, 1, 22, ''), (4, 1, 40, '0'), (5, 1, 41, '0'),
(6, 2, 1, '0'), (7, 2, 2, '');

INSERT INTO user_pets (user_id, name, type) VALUES (1, 'Rex', 0);

INSERT INTO bots (room_id, name, motto, look, x, y, rotation) VALUES
(1, 'Frank', 'Welcome!', 'hd-180-1.ch-210-66.lg-270-82.sh-290-91', 9, 9, 4);
