-- Dallatro server schema and base data (MariaDB).

CREATE TABLE users (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  username VARCHAR(50) NOT NULL UNIQUE,
  `rank` INT UNSIGNED NOT NULL DEFAULT 1,
  credits INT NOT NULL DEFAULT 0,
  activity_points INT NOT NULL DEFAULT 0,
  respect INT NOT NULL DEFAULT 0,
  look VARCHAR(255) NOT NULL DEFAULT 'hd-180-1.ch-210-66.lg-270-82.sh-290-91',
  gender VARCHAR(1) NOT NULL DEFAULT 'M',
  motto VARCHAR(100) NOT NULL DEFAULT '',
  auth_ticket VARCHAR(100) NOT NULL DEFAULT '',
  home_room int(10) UNSIGNED NOT NULL DEFAULT 0,
  online ENUM('0','1') NOT NULL DEFAULT '0'
);

CREATE TABLE fuserights (
  fuse VARCHAR(50) NOT NULL PRIMARY KEY,
  `rank` INT UNSIGNED NOT NULL
);

CREATE TABLE bans (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  bantype ENUM('user','ip') NOT NULL DEFAULT 'user',
  value VARCHAR(50) NOT NULL,
  reason TEXT NOT NULL,
  expire DOUBLE NOT NULL,
  added_by VARCHAR(50) NOT NULL
);

CREATE TABLE room_models (
  id VARCHAR(50) NOT NULL PRIMARY KEY,
  door_x INT NOT NULL,
  door_y INT NOT NULL,
  door_z DOUBLE NOT NULL DEFAULT 0,
  door_dir INT NOT NULL DEFAULT 2,
  heightmap TEXT NOT NULL
);

CREATE TABLE rooms (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  caption VARCHAR(100) NOT NULL,
  owner VARCHAR(50) NOT NULL,
  model_name VARCHAR(50) NOT NULL,
  users_max INT NOT NULL DEFAULT 25
);

CREATE TABLE furniture (
  id INT UNSIGNED NOT NULL PRIMARY KEY,
  item_name VARCHAR(50) NOT NULL,
  sprite_id INT NOT NULL,
  stack_height DOUBLE NOT NULL DEFAULT 1,
  is_walkable ENUM('0','1') NOT NULL DEFAULT '0',
  interaction_type VARCHAR(30) NOT NULL DEFAULT 'default',
  interaction_modes_count INT NOT NULL DEFAULT 1
);

CREATE TABLE user_items (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  user_id INT UNSIGNED NOT NULL,
  base_item INT UNSIGNED NOT NULL,
  extra_data TEXT NOT NULL
);

CREATE TABLE room_items (
  id INT UNSIGNED NOT NULL PRIMARY KEY,
  room_id INT UNSIGNED NOT NULL,
  base_item INT UNSIGNED NOT NULL,
  extra_data TEXT NOT NULL,
  x INT NOT NULL DEFAULT 0,
  y INT NOT NULL DEFAULT 0,
  z DOUBLE NOT NULL DEFAULT 0,
  rot INT NOT NULL DEFAULT 0
);

CREATE TABLE wired_items (
  item_id INT UNSIGNED NOT NULL PRIMARY KEY,
  Item2 INT NOT NULL DEFAULT 0,
  Item3 INT NOT NULL DEFAULT 0,
  Keyword VARCHAR(255) NOT NULL DEFAULT '',
  msg TEXT NOT NULL,
  Item222 INT NOT NULL DEFAULT 0,
  Item333 INT NOT NULL DEFAULT 0,
  Item444 INT NOT NULL DEFAULT 0,
  Item555 INT NOT NULL DEFAULT 0,
  Item666 INT NOT NULL DEFAULT 0,
  Item777 INT NOT NULL DEFAULT 0
);

CREATE TABLE user_pets (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  user_id INT UNSIGNED NOT NULL,
  name VARCHAR(50) NOT NULL,
  type INT NOT NULL DEFAULT 0
);

CREATE TABLE user_badges (
  user_id INT UNSIGNED NOT NULL,
  badge_id VARCHAR(50) NOT NULL,
  PRIMARY KEY (user_id, badge_id)
);

CREATE TABLE credit_vouchers (
  code VARCHAR(50) NOT NULL PRIMARY KEY,
  value INT NOT NULL,
  type VARCHAR(20) NOT NULL DEFAULT 'credits'
);

CREATE TABLE catalog_pages (
  id INT UNSIGNED NOT NULL PRIMARY KEY,
  parent_id INT NOT NULL DEFAULT -1,
  caption VARCHAR(100) NOT NULL,
  min_rank INT UNSIGNED NOT NULL DEFAULT 1,
  order_num INT NOT NULL DEFAULT 0
);

CREATE TABLE bots (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  room_id INT UNSIGNED NOT NULL,
  name VARCHAR(50) NOT NULL,
  motto VARCHAR(100) NOT NULL DEFAULT '',
  look VARCHAR(255) NOT NULL,
  x INT NOT NULL,
  y INT NOT NULL,
  rotation INT NOT NULL DEFAULT 2
);

INSERT INTO fuserights (fuse, `rank`) VALUES
('default', 1), ('fuse_alert', 5), ('fuse_mute', 5), ('fuse_kick', 5), ('fuse_ban', 5), ('fuse_roomalert', 5),
('fuse_admin', 6), ('fuse_roomkick', 6), ('fuse_superban', 6), ('fuse_sysadmin', 7);

INSERT INTO room_models (id, door_x, door_y, door_z, door_dir, heightmap) VALUES
('model_a', 0, 0, 0, 2, CONCAT_WS(CHAR(13), '0000000000', '0000000000', '0000000000', '0000000000', '0000x00000', '0000000000', '0000000000', '0000000000', '0000000000', '0000000000'));

INSERT INTO furniture (id, item_name, sprite_id, stack_height, is_walkable, interaction_type, interaction_modes_count) VALUES
(1, 'lamp_basic', 1001, 1, '0', 'default', 2),
(2, 'table_basic', 1002, 1, '0', 'default', 1),
(3, 'floor_plate', 1003, 0, '1', 'default', 1),
(4, 'roller', 1004, 0.5, '1', 'roller', 1),
(5, 'newbie_present', 1005, 1, '0', 'newbie_present', 2),
(10, 'wf_trg_enter_room', 2010, 0.5, '0', 'wired', 1),
(11, 'wf_trg_periodically', 2011, 0.5, '0', 'wired', 1),
(12, 'wf_trg_says_something', 2012, 0.5, '0', 'wired', 1),
(13, 'wf_trg_at_given_time', 2013, 0.5, '0', 'wired', 1),
(14, 'wf_trg_score_achieved', 2014, 0.5, '0', 'wired', 1),
(15, 'wf_trg_game_ends', 2015, 0.5, '0', 'wired', 1),
(16, 'wf_trg_game_starts', 2016, 0.5, '0', 'wired', 1),
(17, 'wf_trg_walks_off_furni', 2017, 0.5, '0', 'wired', 1),
(18, 'wf_trg_walks_on_furni', 2018, 0.5, '0', 'wired', 1),
(19, 'wf_trg_state_changed', 2019, 0.5, '0', 'wired', 1),
(20, 'wf_act_move_rotate', 2020, 0.5, '0', 'wired', 1),
(21, 'wf_act_teleport_to', 2021, 0.5, '0', 'wired', 1),
(22, 'wf_act_show_message', 2022, 0.5, '0', 'wired', 1),
(23, 'wf_act_match_to_sshot', 2023, 0.5, '0', 'wired', 1),
(24, 'wf_act_reset_timers', 2024, 0.5, '0', 'wired', 1),
(25, 'wf_act_give_score', 2025, 0.5, '0', 'wired', 1),
(26, 'wf_act_toggle_state', 2026, 0.5, '0', 'wired', 1),
(27, 'wf_cnd_time_less_than', 2027, 0.5, '0', 'wired', 1),
(28, 'wf_cnd_match_snapshot', 2028, 0.5, '0', 'wired', 1),
(29, 'wf_cnd_trggrer_on_frn', 2029, 0.5, '0', 'wired', 1),
(30, 'wf_cnd_furnis_hv_avtrs', 2030, 0.5, '0', 'wired', 1),
(31, 'wf_cnd_time_more_than', 2031, 0.5, '0', 'wired', 1),
(32, 'wf_xtra_unseen', 2032, 0.5, '0', 'wired', 1),
(33, 'wf_xtra_random', 2033, 0.5, '0', 'wired', 1),
(40, 'es_counter', 3040, 1, '0', 'freeze_counter', 1),
(41, 'es_tile', 3041, 0, '1', 'freeze_tile', 1),
(42, 'es_box', 3042, 1, '0', 'default', 1),
(43, 'es_exit', 3043, 0, '1', 'default', 1),
(44, 'es_score_r', 3044, 1, '0', 'default', 1),
(45, 'es_score_g', 3045, 1, '0', 'default', 1),
(46, 'es_score_b', 3046, 1, '0', 'default', 1),
(47, 'es_score_y', 3047, 1, '0', 'default', 1),
(48, 'es_gate_r', 3048, 0, '1', 'freeze_gate', 1),
(49, 'es_gate_g', 3049, 0, '1', 'freeze_gate', 1),
(50, 'es_gate_b', 3050, 0, '1', 'freeze_gate', 1),
(51, 'es_gate_y', 3051, 0, '1', 'freeze_gate', 1);

INSERT INTO catalog_pages (id, parent_id, caption, min_rank, order_num) VALUES
(1, -1, 'Frontpage', 1, 1),
(2, -1, 'Furniture', 1, 2),
(3, 2, 'Wired', 1, 1),
(4, 2, 'Freeze', 1, 2),
(5, -1, 'Staff', 5, 3);
